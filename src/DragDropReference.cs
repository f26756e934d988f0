/*
 * Holds an ordered list of drag-and-drop entries, each pairing an object with a target string and
 * a type. AddObjectReference appends entries, and the indexer reads them back. ButtonName turns an
 * entry into a label based on its type and the object it refers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace TallyConsoleApplication
{
    public class TargetReferenceObject
    {
        /// <summary>
        /// For SOURCE entries this must be a Source, and for TALLY_AREA entries a TallyArea,
        /// because ButtonName casts it to that type.
        /// </summary>
        public object reference;
        public string target;
        public DragDropObjectType type;
        /// <summary>
        /// When true, SOURCE and TALLY_AREA entries show "." instead of a name; AddObjectReference
        /// never sets it, so it stays false for entries added there.
        /// </summary>
        public bool lcpPlaceholder;

        /// <summary>
        /// The alias wins when it is non-empty, and the Name is the fallback; types other than
        /// SOURCE and TALLY_AREA show the raw target string.
        /// </summary>
        public string ButtonName
        {
            get
            {
                switch (type)
                {
                    case DragDropObjectType.SOURCE:
                        Source source = (Source)reference;
                        // The placeholder test comes before the null test, so a placeholder entry
                        // with a null Source still shows "." rather than an empty label.
                        if (lcpPlaceholder)
                        {
                            return ".";
                        }
                        else if (source == null)
                        {
                            return "";
                        }
                        else if (!string.IsNullOrEmpty(source.SourceAlias))
                        {
                            return source.SourceAlias;
                        }
                        else
                        {
                            return source.Name;
                        }

                    case DragDropObjectType.TALLY_AREA:
                        TallyArea tallyArea = (TallyArea)reference;
                        // As with sources, the placeholder flag overrides any alias or name.
                        if (lcpPlaceholder)
                        {
                            return ".";
                        }
                        else if (!string.IsNullOrEmpty(tallyArea.AliasName))
                        {
                            return tallyArea.AliasName;
                        }
                        else
                        {
                            return tallyArea.Name;
                        }

                    default:
                        return this.target;
                }
            }
        }

    }

    public class DragDropObject
    {
        private List<TargetReferenceObject> _reference = new List<TargetReferenceObject>();

        public DragDropObject()
        {
        }

        public List<TargetReferenceObject> Reference
        {
            get
            {
                return this._reference;
            }
        }

        public TargetReferenceObject this[int idx]
        {
            get
            {
                // An index at or past Count gives a new blank entry that is not stored in the
                // list, so reads past the end do not throw.
                if (idx >= this._reference.Count)
                {
                    return new TargetReferenceObject();
                }
                return this._reference[idx];
            }
        }

        public int ObjectCount
        {
            get
            {
                return this._reference.Count;
            }
        }

        /// <summary>
        /// Duplicates are allowed, and entries keep insertion order, which the indexer relies on.
        /// </summary>
        public void AddObjectReference(object reference, string target, DragDropObjectType ddType)
        {
            TargetReferenceObject targetReferenceObject = new TargetReferenceObject();
            targetReferenceObject.reference = reference;
            targetReferenceObject.target = target;
            targetReferenceObject.type = ddType;
            this._reference.Add(targetReferenceObject);
        }

    }
}
