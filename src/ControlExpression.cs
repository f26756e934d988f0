/*
 * A name-keyed table entry for a control expression: it holds a primary and a secondary
 * expression, descriptions, a comment and a tally map label. Default type and style are stored as
 * display strings and turned into enums by linear search of two small lookup arrays. Each
 * expression is kept twice, as a plain string field and inside a RichEdit50 box, and every
 * expression setter updates both. Clone gives the copy its own boxes loaded with the same RTF,
 * while CopyTo passes the existing boxes by reference. GetControlExpressionType classifies an
 * entry by its runtime subclass.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static TallyConsoleApplication.frmTallySystem;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Table entry for a control expression with primary and secondary expressions, each held both
    /// as plain text and in a rich edit box for RTF.
    /// </summary>
    public class ControlExpression : TableEntry, ITableEntry, ICloneable
    {
        //----------------------------------------------------------------
        struct ExpressionDefaultTypeStruct
        {
            /// <summary>
            /// Pairs the display name kept in _defaultType with its enum value; lookups compare
            /// these names with ==, so the match is exact and case-sensitive.
            /// </summary>
            public string defaultTypeName;
            public ExpressionDefaultType defaultType;

            public ExpressionDefaultTypeStruct(string a, ExpressionDefaultType b)
            {
                defaultTypeName = a;
                defaultType = b;
            }
        }

        //----------------------------------------------------------------
        struct ExpressionStyleTypeStruct
        {
            /// <summary>
            /// Same pairing for styles; in the table below the empty name maps to GENERIC.
            /// </summary>
            public string styleTypeName;
            public ExpressionStyleType styleType;

            public ExpressionStyleTypeStruct(string a, ExpressionStyleType b)
            {
                styleTypeName = a;
                styleType = b;
            }
        }

        /// <summary>
        /// Both fields hold display names, not enum values; GetDefaultType and GetStyleType turn
        /// them into enums, and a name missing from the tables gives NONE or GENERIC.
        /// </summary>
        private string _defaultType;
        private string _styleType;

        private string _description;
        private string _secondaryDescription;
        private string _comment;
        /// <summary>
        /// Mirrors the text of primaryRTB, just as _secondaryControlExpression mirrors
        /// secondaryRTB; the expression setters write both sides, so assigning these fields
        /// directly would let them drift apart.
        /// </summary>
        private string _controlExpression;
        private string _secondaryControlExpression;

        /// <summary>
        /// Exposed through TallyMapperInputLabel and copied by CopyTo; EntryInfo lists it as its
        /// final line.
        /// </summary>
        private string _tallyMapInputLabel;

        //----------------------------------------------------------------
        private ExpressionDefaultTypeStruct[] defaultTypes =
        {
            new ExpressionDefaultTypeStruct ("Resource Input", ExpressionDefaultType.RESOURCE_INPUT),
            new ExpressionDefaultTypeStruct ("Resource Output", ExpressionDefaultType.RESOURCE_OUTPUT),
            new ExpressionDefaultTypeStruct ("GPI Input", ExpressionDefaultType.GPI_INPUT),
            new ExpressionDefaultTypeStruct ("Tally Area", ExpressionDefaultType.TALLY_AREA),
            new ExpressionDefaultTypeStruct ("Tally Map Output", ExpressionDefaultType.TALLY_MAP),
            new ExpressionDefaultTypeStruct ("LCP Profile", ExpressionDefaultType.LCP_PROFILE)
        };

        //----------------------------------------------------------------
        private ExpressionStyleTypeStruct[] styleTypes =
        {
            new ExpressionStyleTypeStruct ("", ExpressionStyleType.GENERIC),
            new ExpressionStyleTypeStruct ("Tally Map Output", ExpressionStyleType.TALLY_MAP_OUTPUT)
        };

        //----------------------------------------------------------------
        public ControlExpression() : base()
        {
            // Both boxes share one font object and are single line.
            primaryRTB.Font = secondaryRTB.Font = new System.Drawing.Font("Tahoma", 9);

            // Chained assignment sets Multiline false on both boxes in one statement.
            primaryRTB.Multiline = secondaryRTB.Multiline = false;
        }

        /// <summary>
        /// Field initializers run before any constructor body, so both boxes already exist when the
        /// constructor sets their font.
        /// </summary>
        RichEdit50 primaryRTB = new RichEdit50();
        RichEdit50 secondaryRTB = new RichEdit50();

        /// <summary>
        /// NAME by default; the PrimaryKeyType property has no setter, so only memberwise cloning
        /// or CopyTo carries a different value across.
        /// </summary>
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;

        //----------------------------------------------------------------
        object ICloneable.Clone()
        {
            // The explicit interface member forwards to the typed virtual Clone, so ICloneable
            // callers get the same per-copy rich edit boxes and any subclass override.
            return Clone();
        }

        //----------------------------------------------------------------
        public virtual ControlExpression Clone()
        {
            // Memberwise copy, then the clone gets its own rich edit boxes holding the same RTF,
            // so setting an expression on one does not change the other.
            ControlExpression c = (ControlExpression)MemberwiseClone();
            // MemberwiseClone copied references to this entry's boxes; swapping in new ones here
            // is what keeps the clone's RTF separate.
            c.primaryRTB = new RichEdit50();
            c.secondaryRTB = new RichEdit50();
            // The font object itself is still shared by reference between source and clone.
            c.primaryRTB.Font = c.secondaryRTB.Font = primaryRTB.Font;
            c.primaryRTB.Multiline = c.secondaryRTB.Multiline = false;
            // Passing true loads the source RTF as formatted content; the plain expression strings
            // were already carried over by the memberwise copy.
            mainFormControl.SetRichTextBoxContent(c.primaryRTB, primaryRTB.Rtf, true);
            mainFormControl.SetRichTextBoxContent(c.secondaryRTB, secondaryRTB.Rtf, true);
            return (c);
        }

        //----------------------------------------------------------------
        public override void CopyTo(TableEntry e)
        {
            // The rich edit boxes are copied by reference, so source and target share RTF state
            // afterwards.
            base.CopyTo(e);
            ((ControlExpression)e)._defaultType = _defaultType;
            ((ControlExpression)e)._styleType = _styleType;
            ((ControlExpression)e)._description = _description;
            ((ControlExpression)e)._secondaryDescription = _secondaryDescription;
            ((ControlExpression)e)._comment = _comment;
            ((ControlExpression)e)._controlExpression = _controlExpression;
            ((ControlExpression)e)._secondaryControlExpression = _secondaryControlExpression;
            ((ControlExpression)e)._tallyMapInputLabel = _tallyMapInputLabel;
            ((ControlExpression)e).primaryRTB = primaryRTB;
            ((ControlExpression)e).secondaryRTB = secondaryRTB;
            ((ControlExpression)e)._pkType = _pkType;
        }

        //----------------------------------------------------------------
        public override string PrimaryKey
        {
            get
            {
                // The key is the Name, so setting PrimaryKey renames the entry.
                return (Name);
            }
            set
            {
                Name = value;
            }
        }

        //----------------------------------------------------------------
        public PrimaryKeyType PrimaryKeyType
        {
            get
            {
                return (_pkType);
            }
        }

        //----------------------------------------------------------------
        public string StyleType
        {
            get
            {
                return (_styleType);
            }
            set
            {
                _styleType = value;
            }
        }

        //----------------------------------------------------------------
        public string GetDefaultTypeName(ExpressionDefaultType t)
        {
            // The first entry whose enum matches is returned; null if the type is not in the
            // table.
            foreach (ExpressionDefaultTypeStruct e in defaultTypes)
            {
                // Enum comparison; for example TALLY_MAP returns "Tally Map Output".
                if (e.defaultType == t)
                {
                    return (e.defaultTypeName);
                }
            }

            // Reached for any value not in the table, NONE included, so callers get null for it.
            return (null);
        }

        //----------------------------------------------------------------
        public ExpressionDefaultType GetDefaultType()
        {
            foreach (ExpressionDefaultTypeStruct e in defaultTypes)
            {
                // For example "GPI Input" gives GPI_INPUT, while "gpi input" or null matches no
                // entry and falls through.
                if (e.defaultTypeName == _defaultType)
                {
                    return (e.defaultType);
                }
            }

            // An unset or unknown default type name gives NONE.
            return (ExpressionDefaultType.NONE);
        }

        //----------------------------------------------------------------
        public string DefaultType
        {
            get
            {
                return (_defaultType);
            }
            set
            {
                _defaultType = value;
            }
        }

        //----------------------------------------------------------------
        public string Expression
        {
            get
            {
                return (_controlExpression);
            }
            set
            {
                // Plain text is stored first, then put into the box without RTF parsing, so
                // Expression and the box text stay in step.
                _controlExpression = value;
                // The plain string goes into the box unparsed (false), so markup-like text stays
                // literal.
                mainFormControl.SetRichTextBoxContent(primaryRTB, value, false);
            }
        }

        //----------------------------------------------------------------
        public string RTFPrimaryExpression
        {
            get
            {
                return (primaryRTB.Rtf);
            }
            set
            {
                // The RTF is loaded first and the plain text then read back from the box, so
                // Expression always matches what the box shows.
                mainFormControl.SetRichTextBoxContent(primaryRTB, value, true);
                // Text gives the box content without formatting, so the stored plain string holds
                // no RTF codes.
                _controlExpression = primaryRTB.Text;
            }
        }

        //----------------------------------------------------------------
        public string SecondaryExpression
        {
            get
            {
                return (_secondaryControlExpression);
            }
            set
            {
                // Same order as Expression: store the plain string, then put it into the box as
                // literal text.
                _secondaryControlExpression = value;
                mainFormControl.SetRichTextBoxContent(secondaryRTB, value, false);
            }
        }

        //----------------------------------------------------------------
        public string RTFSecondaryExpression
        {
            get
            {
                return (secondaryRTB.Rtf);
            }
            set
            {
                // Same order as the primary: load the RTF, then take the plain text from the box.
                mainFormControl.SetRichTextBoxContent(secondaryRTB, value, true);
                // The secondary plain string is taken from the box, so it carries no RTF codes.
                _secondaryControlExpression = secondaryRTB.Text;
            }
        }

        //----------------------------------------------------------------
        public string Description
        {
            get
            {
                return (_description);
            }
            set
            {
                _description = value;
            }
        }

        //----------------------------------------------------------------
        public string SecondaryDescription
        {
            get
            {
                return (_secondaryDescription);
            }
            set
            {
                _secondaryDescription = value;
            }
        }

        //----------------------------------------------------------------
        public string TallyMapperInputLabel
        {
            get
            {
                return (_tallyMapInputLabel);
            }
            set
            {
                _tallyMapInputLabel = value;
            }
        }

        //----------------------------------------------------------------
        public string Comment
        {
            get
            {
                return (_comment);
            }
            set
            {
                _comment = value;
            }
        }

        //----------------------------------------------------------------
        public override string ToString()
        {
            // Lists and combo boxes that show the entry display its Name.
            return (Name);
        }

        //----------------------------------------------------------------
        public virtual string TallyInputStyleName
        {
            get
            {
                // For example an entry named "Cam1" gives "(Output Control) » Cam1"; the property
                // is virtual so subclasses can replace the label.
                return ("(Output Control) » " + Name);
            }
        }

        //----------------------------------------------------------------
        public enum ControlExpressionType { UMD, GPI, LED, OUTPUT_CONTROL, GLOBAL, UNKNOWN }

        //----------------------------------------------------------------
        public ControlExpressionType GetControlExpressionType()
        {
            // Status device types are checked before GlobalExpression; a status device subtype not
            // listed here gives UNKNOWN, while any other non-global type counts as output control.
            if (this is StatusDeviceControlExpression)
            {
                // Tested in the order UMD, GPI output, LED; the first matching subclass decides.
                if (this is UMDControlExpression)
                {
                    return (ControlExpressionType.UMD);
                }
                else if (this is GPIOutputControlExpression)
                {
                    return (ControlExpressionType.GPI);
                }
                else if (this is LEDControlExpression)
                {
                    return (ControlExpressionType.LED);
                }
            }
            else
            {
                // GlobalExpression is only tested for entries that are not status device
                // expressions.
                if (this is GlobalExpression)
                {
                    return (ControlExpressionType.GLOBAL);
                }
                else
                {
                    return (ControlExpressionType.OUTPUT_CONTROL);
                }
            }

            // Reached only by a status device expression that is none of the three listed
            // subclasses.
            return (ControlExpressionType.UNKNOWN);
        }

        //----------------------------------------------------------------
        public ExpressionStyleType GetStyleType()
        {
            foreach (ExpressionStyleTypeStruct e in styleTypes)
            {
                // For example "Tally Map Output" gives TALLY_MAP_OUTPUT; the same text also
                // appears in the default type table, where it means TALLY_MAP, so the two lookups
                // must not be mixed.
                if (e.styleTypeName == _styleType)
                {
                    return (e.styleType);
                }
            }

            // An unset or unknown style name counts as generic.
            return (ExpressionStyleType.GENERIC);
        }

        //----------------------------------------------------------------
        public override string EntryInfo
        {
            // The base entry info comes first; string.Format writes any null field as an empty
            // string, so unset fields give a label with nothing after it.
            get
            {
                // Field order here sets the order of the lines in the info text.
                return (string.Format("{0}\r\nDefault Type: {1}\r\nStyle: {2}\r\nDescription: {3}\r\nSecondary Description: {4}\r\nComments: {5}\r\nControl Expression: {6}\r\nSecondary Control Expression: {7}\r\nTally Map Input Label: {8}\r\n", base.EntryInfo, _defaultType, _styleType, _description, _secondaryDescription, _comment, _controlExpression, _secondaryControlExpression, _tallyMapInputLabel));
            }
        }



    }
}
