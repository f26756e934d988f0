/*
 * Wraps an InputDefinition so that it can take part in expression evaluation as a DEsrcdest, which
 * is built from the definition's device input and the "ResourceItemIn" label. Name delegates to
 * the definition's own fallback name, and DefaultEvaluation returns the base class's IOSpec value.
 */
namespace TallyConsoleApplication
{
    public class DEinputdefinition : DEsrcdest
    {
        private InputDefinition _inputDefinition;

        //--------------------------------------------------------------------------------------------------
        public DEinputdefinition(InputDefinition inputDefinition) : base(new IOSpec(inputDefinition.DeviceInput), "ResourceItemIn")
        {
            // The inputDefinition argument is dereferenced in the base-constructor call, so it
            // must be non-null here.
            _inputDefinition = inputDefinition;
        }

        //--------------------------------------------------------------------------------------------------
        private string GetFallbackName()
        {
            // Returns the wrapped definition's Name directly, whereas the Name property below
            // calls InputDefinition's own GetFallbackName.
            return (_inputDefinition.Name);
        }





        //--------------------------------------------------------------------------------------------------
        public override string Name
        {
            get
            {
                if (_inputDefinition != null)
                {
                    return (_inputDefinition.GetFallbackName());
                }

                return (null);
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string DefaultEvaluation
        {
            get
            {
                return (this.IOSpec);
            }
        }

    }

}
