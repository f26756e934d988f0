/*
 * Reads extension data and grid sort settings from session XML, writes those sort settings back,
 * and copies the session file to a timestamped backup. Each reader class wraps one XmlTextReader
 * that the caller positions. It stores the text of a simple element in the field chosen by the
 * element name. Sort attributes are read into pending sort properties on a sortable binding list.
 * The matching writers emit the same attribute names from the list's current sort.
 * ProcessSourceSortAttributes applies a stored list of SortAttribute items to the source grid by
 * resolving each column name to an index.
 */
using System;
using System.Collections;
using System.ComponentModel;
using StackExchange.Redis;
using Renci.SshNet;
using Microsoft.Win32;
using System.Xml;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Handles the current session data.
    /// </summary>
    public partial class Session
    {
        public delegate TableOperationResult TableOperation(string s, object table, object entryToAdd, bool forceMerge = false);
        /// <summary>
        /// Same shape as TableOperation, with two Hashtables passed ahead of the entry; forceMerge
        /// is optional here too and defaults to false.
        /// </summary>
        public delegate TableOperationResult TableOperationEx(string s, object table, Hashtable pkHash, Hashtable _nameHash, object entryToAdd, bool forceMerge = false);
        public delegate void SessionEndEventHandler(object sender, SessionEventArgs e);

        /// <summary>
        /// The fields of these holders are static, so one shared set of values exists per process
        /// and each assignment replaces the previous value.
        /// </summary>
        static class XmlEntensionFile
        {
            public static string version;
            public static string tc2;
        }

        static class XmlEntensionEntry
        {
            public static string id;
            public static string name;
            public static string timestamp;
            /// <summary>
            /// The int instance fields start at 0 until assigned, while the string fields start as
            /// null.
            /// </summary>
            public static int instance;
        }

        static class XmlEntensionSourceEntry
        {
            public static string name;
            public static string priority;
            public static string styleA;
            public static string styleB;
            public static string short_name;
            public static string long_name;
            public static int instance;
        }

        static class XmlEntensionUmdEntry
        {
            public static string name;
            public static string name_override;
            public static int instance;
        }

        /// <summary>
        /// Collects header values from consecutive simple elements through one shared reader; a
        /// field stays null until its element is read, and a repeated element overwrites the
        /// earlier value.
        /// </summary>
        class XMLExtensionHeader
        {
            private XmlTextReader m_reader;

            private string extension;
            private string version;
            private string tc2;
            private string id;
            private string name;
            private string timestamp;

            public XMLExtensionHeader(XmlTextReader reader)
            {
                m_reader = reader;
            }

            /// <summary>
            /// Reads one simple element; its name is taken before ReadStartElement moves onto the
            /// content, so readElementValue is given the element that was just opened.
            /// </summary>
            public void readElement()
            {
                // MoveToContent skips whitespace, comments and processing instructions, so Name
                // below is the next element's name rather than that of a text node.
                m_reader.MoveToContent();
                string s = m_reader.Name;
                // ReadStartElement throws XmlException if the current content node is not an
                // element.
                m_reader.ReadStartElement();
                readElementValue(s);
                // Expects the reader on this element's end tag, so the value read must already
                // have consumed any text between the tags.
                m_reader.ReadEndElement();
            }

            /// <summary>
            /// Use this overload when the element name is known; ReadStartElement(s) throws
            /// XmlException if the element has a different name.
            /// </summary>
            public void readElement(string s)
            {
                m_reader.ReadStartElement(s);
                readElementValue(s);
                m_reader.ReadEndElement();
            }

            private void readString(ref string value)
            {
                // ReadString gathers text up to the next markup, so a field read from an element
                // with no text gets an empty string, while a field whose element was never read
                // stays null.
                value = m_reader.ReadString();
            }

            /// <summary>
            /// Matching is exact and case-sensitive; an unrecognised name changes no field and
            /// reads no text.
            /// </summary>
            public void readElementValue(string s)
            {
                switch (s)
                {
                    case "extension": readString(ref extension); break;
                    case "version": readString(ref version); break;
                    case "tc2": readString(ref tc2); break;
                    case "id": readString(ref id); break;
                    case "name": readString(ref name); break;
                    case "timestamp": readString(ref timestamp); break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Follows the same element-to-field pattern as the header reader, but its results are
        /// public fields. The pass-through start and end methods let the caller step into and out
        /// of wrapping elements with the same reader.
        /// </summary>
        class XMLSourceExtension
        {
            private XmlTextReader m_reader;

            public string name;
            public string priority;
            public string styleA;
            public string styleB;
            public string short_name;
            public string long_name;
            public string alias_name;
            public string device_input;
            public string target_id;
            public string target;
            public string value;

            public XMLSourceExtension(XmlTextReader reader)
            {
                m_reader = reader;
            }

            public void readElement()
            {
                m_reader.MoveToContent();
                string s = m_reader.Name;
                m_reader.ReadStartElement();
                readElementValue(s);
                m_reader.ReadEndElement();
            }

            public void readElement(string s)
            {
                m_reader.ReadStartElement(s);
                readElementValue(s);
                m_reader.ReadEndElement();
            }

            public void ReadStartElement(string s)
            {
                m_reader.ReadStartElement(s);
            }

            public void readsStartElement()
            {
                m_reader.ReadStartElement();
            }

            public void ReadEndElement(string s)
            {
                m_reader.ReadEndElement();
            }

            private void readString(ref string value)
            {
                value = m_reader.ReadString();
            }

            public void readElementValue(string s)
            {
                switch (s)
                {
                    case "name": readString(ref name); break;
                    case "priority": readString(ref priority); break;
                    case "styleA": readString(ref styleA); break;
                    case "styleB": readString(ref styleB); break;
                    case "short_name": readString(ref short_name); break;
                    case "long_name": readString(ref long_name); break;
                    case "alias_name": readString(ref alias_name); break;
                    case "device_input": readString(ref device_input); break;
                    case "target_id": readString(ref target_id); break;
                    case "target": readString(ref target); break;
                    // The value field here is the class member, passed by ref, so readString's
                    // parameter of the same name writes straight into it.
                    case "value": readString(ref value); break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Same element-to-field dispatch; its fields are private, so the values it reads stay
        /// inside the instance.
        /// </summary>
        class XmlUmdExtension
        {
            private XmlTextReader m_reader;

            string umd_device_entry;
            string name_override;

            string name;


            public XmlUmdExtension(XmlTextReader reader)
            {
                m_reader = reader;
            }

            public void readElement()
            {
                m_reader.MoveToContent();
                string s = m_reader.Name;
                m_reader.ReadStartElement();
                readElementValue(s);
                m_reader.ReadEndElement();
            }

            public void readElement(string s)
            {
                m_reader.ReadStartElement(s);
                readElementValue(s);
                m_reader.ReadEndElement();
            }

            public void ReadStartElement(string s)
            {
                m_reader.ReadStartElement(s);
            }

            public void readsStartElement()
            {
                m_reader.ReadStartElement();
            }

            public void ReadEndElement(string s)
            {
                m_reader.ReadEndElement();
            }

            private void readString(ref string value)
            {
                value = m_reader.ReadString();
            }

            public void readElementValue(string s)
            {
                switch (s)
                {
                    case "umd_device_entry": readString(ref umd_device_entry); break;
                    // The XML element is named override but fills name_override, so the element
                    // name and the field name differ here.
                    case "override": readString(ref name_override); break;
                    case "name": readString(ref name); break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// One saved sort: the order, the column name and the column index. An index of -1 means
        /// the column has not been resolved; ProcessSourceSortAttributes replaces the index
        /// whenever a column with the stored name exists.
        /// </summary>
        class SortAttribute
        {
            public string _sortColumnName = "";
            public int _sortIndex = -1;
            public SortOrder _sortOrder;

            public SortAttribute(SortOrder sortOrder, string sortColumnName, int sortIndex)
            {
                _sortOrder = sortOrder;
                _sortColumnName = sortColumnName;
                _sortIndex = sortIndex;
            }
        }

        /// <summary>
        /// The seven names line up by position with SessionPropertyType 0 to 6; for example, index
        /// 4 is DA_device_name and DA_NAME is 4. Reordering one list without the other breaks that
        /// alignment.
        /// </summary>
        static string[] propertyNames = {"lib_version","lib_name",
                                                  "lib_description", "lib_notes", "DA_device_name", "merge_file","active_after_merge"
                                              };
        static bool result = false;
        private static string _DADeviceName = null;

        public void ProcessSourceSortAttributes()
        {

            DynamicTableGridView sourceGridView = TallyConsoleApplication.frmTallySystem.GetGridView(GridType.SOURCE);
            ISortableBindingList sourceDataSource = Tables.sourceList;
            // With column sorting switched off, the list's pending sort properties are left
            // untouched.
            if (!Config.EnableColumnSorts)
            {
                return;
            }

            // A null list means no sort attributes were stored, so there is nothing to apply.
            if (Session.SortAtributesList == null)
            {
                return;
            }

            // Items are applied in list order. Each one calls SetPendingSortProperties on the same
            // source list.
            foreach (SortAttribute saItem in SortAtributesList)
            {
                // Resolves the index from the column Name. If no column matches, _sortIndex keeps
                // its earlier value, which starts as the index passed to the constructor.
                foreach (DataGridViewColumn colItem in sourceGridView.Columns)
                {
                    if (colItem.Name == saItem._sortColumnName)
                    {
                        saItem._sortIndex = colItem.Index;
                        break;
                    }
                }

                // Skips items with SortOrder.None or an unresolved negative index.
                if (saItem._sortOrder != SortOrder.None && saItem._sortIndex >= 0)
                {

                    // Columns before DynamicColumnIndex are static and sort on their
                    // DataPropertyName. Columns at or after it are dynamic, so the flag, order,
                    // index and column name are stored instead. For example, with
                    // DynamicColumnIndex 5, index 3 is static and index 7 is dynamic.
                    if (saItem._sortIndex < sourceGridView.DynamicColumnIndex)
                    {
                        sourceDataSource.HasPendingDynamicSortProperties = false;
                        sourceDataSource.SetPendingSortProperties(sourceGridView.Columns[saItem._sortIndex].DataPropertyName, saItem._sortOrder);
                    }
                    else
                    {
                        sourceDataSource.HasPendingDynamicSortProperties = true;
                        sourceDataSource.DynamicColSortOrder = saItem._sortOrder;
                        sourceDataSource.DynamicColSortPropIndex = saItem._sortIndex;
                        sourceDataSource.SetPendingSortProperties(saItem._sortColumnName, saItem._sortOrder);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without moving the reader when the element has no attributes. Otherwise it
        /// applies any valid sort, advances past the start tag and returns true, even when the
        /// attributes hold no usable sort.
        /// </summary>
        bool ReadSectionSortAttributes(XmlTextReader reader, DynamicTableGridView dgv, ISortableBindingList dataSource)
        {
            if (reader.HasAttributes)
            {
                SortOrder sortOrder = SortOrder.None;
                string sortColumnName = "";
                int sortIndex = -1;

                // MoveToAttribute finds each attribute by name, so the order of the attributes in
                // the file does not matter.
                if (reader.MoveToAttribute("sortorder"))
                {
                    reader.ReadAttributeValue();
                    // Enum.Parse is case-sensitive and throws on an unknown name; this call sits
                    // outside the try, so that exception reaches the caller.
                    sortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), reader.Value);
                }

                // Exceptions from here on are traced and swallowed, so a bad column value still
                // lets the method return true.
                try
                {
                    if (reader.MoveToAttribute("sortcolumn"))
                    {
                        reader.ReadAttributeValue();
                        // A non-numeric sortcolumn leaves the index at -1, which skips the sort
                        // unless the column name resolves below.
                        if (Utils.IsNumeric(reader.Value))
                        {
                            sortIndex = Convert.ToInt32(reader.Value);
                        }
                    }

                    // When a column with this name exists, its index replaces the numeric one. For
                    // example, sortcolumn 4 with sortcolumn_name Level, now at index 6, sorts on
                    // column 6.
                    if (reader.MoveToAttribute("sortcolumn_name"))
                    {
                        reader.ReadAttributeValue();
                        sortColumnName = reader.Value;

                        //Look up the column index by Column name
                        foreach (DataGridViewColumn colItem in dgv.Columns)
                        {
                            if (colItem.Name == sortColumnName)
                            {
                                sortIndex = colItem.Index;
                                break;
                            }
                        }


                    }

                    if (Config.EnableColumnSorts && sortOrder != SortOrder.None && sortIndex >= 0)
                    {

                        if (sortIndex < dgv.DynamicColumnIndex)//exclude dynamic tag columns
                        {

                            // Guards against a saved index beyond the current columns; such an
                            // index is logged and no sort is set.
                            if (sortIndex < dgv.Columns.Count)
                            {
                                dataSource.HasPendingDynamicSortProperties = false;
                                dataSource.SetPendingSortProperties(dgv.Columns[sortIndex].DataPropertyName, sortOrder);
                            }
                            else
                            {
                                Utils.WriteErrorLog1("SortIndex out of range", Utils.__FUNCTION__("ReadSectionSortAttributes"), Utils.__LINE__(), Utils.ErrorLogMode.FILE);
                            }
                        }
                        else
                        {
                            //if sortindex is in dynamically created range, assume we are sorting on a dynamic property
                            dataSource.HasPendingDynamicSortProperties = true;
                            dataSource.DynamicColSortOrder = sortOrder;
                            dataSource.DynamicColSortPropIndex = sortIndex;
                            dataSource.SetPendingSortProperties(sortColumnName, sortOrder);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Trace.WriteException(ex);
                }

                // Read from an attribute node moves past the owning element's start tag, leaving
                // the reader on the section's first content node.
                reader.Read();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads two independent sorts from one element: the input_ attributes go to dataSource1
        /// and the output_ attributes to dataSource2. Both are resolved by index only against the
        /// same grid's columns. Returns false when the element has no attributes.
        /// </summary>
        bool ReadResourceIOSortAttributes(XmlTextReader reader, DynamicTableGridView dgv, ISortableBindingList dataSource1, ISortableBindingList dataSource2)
        {
            if (reader.HasAttributes)
            {
                SortOrder sortOrder = SortOrder.None;
                int sortIndex = -1;

                // As in the section reader, an unknown sort order name makes Enum.Parse throw to
                // the caller, because there is no try here.
                if (reader.MoveToAttribute("input_sortorder"))
                {
                    reader.ReadAttributeValue();
                    sortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), reader.Value);
                }

                if (reader.MoveToAttribute("input_sortcolumn"))
                {
                    reader.ReadAttributeValue();
                    if (Utils.IsNumeric(reader.Value))
                    {
                        sortIndex = Convert.ToInt32(reader.Value);
                    }
                }

                // A missing index stays -1. That passes this check, then fails the >= 0 test, so
                // nothing is set and nothing is logged. An index of Count or more is logged even
                // when sorting is disabled.
                if (sortIndex < dgv.Columns.Count)//Src/Dest tables cannot have dynamic tag columns, so static columns only
                {
                    if (Config.EnableColumnSorts && sortOrder != SortOrder.None && sortIndex >= 0)
                        dataSource1.SetPendingSortProperties(dgv.Columns[sortIndex].DataPropertyName, sortOrder);
                }
                else
                {
                    Utils.WriteErrorLog1("SortIndex out of range", Utils.__FUNCTION__("ReadResourceIOSortAttributes"), Utils.__LINE__(), Utils.ErrorLogMode.FILE);
                }


                // Resets the values so that input settings cannot carry over into the output sort
                // when its attributes are absent.
                sortOrder = SortOrder.None;
                sortIndex = -1;

                if (reader.MoveToAttribute("output_sortorder"))
                {
                    reader.ReadAttributeValue();
                    sortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), reader.Value);
                }

                if (reader.MoveToAttribute("output_sortcolumn"))
                {
                    reader.ReadAttributeValue();
                    if (Utils.IsNumeric(reader.Value))
                    {
                        sortIndex = Convert.ToInt32(reader.Value);
                    }
                }

                if (sortIndex < dgv.Columns.Count)//Src/Dest tables cannot have dynamic tag columns, so static columns only
                {
                    if (Config.EnableColumnSorts && sortOrder != SortOrder.None && sortIndex >= 0)
                        dataSource2.SetPendingSortProperties(dgv.Columns[sortIndex].DataPropertyName, sortOrder);
                }
                else
                {
                    Utils.WriteErrorLog1("SortIndex out of range", Utils.__FUNCTION__("ReadResourceIOSortAttributes"), Utils.__LINE__(), Utils.ErrorLogMode.FILE);
                }

                // Advances past the start tag, as in ReadSectionSortAttributes, so the caller
                // continues with the element's content.
                reader.Read();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Writes nothing when sorting is disabled, when the list is unsorted or when no column
        /// matches. It must be called while the writer is still inside the element's start tag,
        /// because it only adds attributes.
        /// </summary>
        void WriteSectionSortAttributes(XmlTextWriter writer, DynamicTableGridView dgv, ISortableBindingList dataSource)
        {
            if (Config.EnableColumnSorts && dataSource.CurrentSortOrder != System.Windows.Forms.SortOrder.None)
            {
                string sortPropertyName = dataSource.SortPropertyName;


                // A dynamic sort is matched by column Name, because dynamic columns are identified
                // by the grid's sorted column name rather than by a data property.
                if (dgv.HasDynamicColumns() && dgv.IsDynamicColumnSorted)
                {
                    sortPropertyName = dgv.SortedDynamicColumnName;
                    foreach (DataGridViewColumn col in dgv.Columns)
                    {
                        if (col.Name == sortPropertyName)
                        {
                            writer.WriteAttributeString("sortorder", dataSource.CurrentSortOrder.ToString());

                            writer.WriteAttributeString("sortcolumn", col.Index.ToString());
                            // Writing the name as well as the index lets ReadSectionSortAttributes
                            // find the column again after the column order changes.
                            writer.WriteAttributeString("sortcolumn_name", sortPropertyName); //save sort column name
                            break;
                        }
                    }
                }
                else
                {
                    // A static sort is matched by DataPropertyName against the list's sort
                    // property; the first match wins.
                    foreach (DataGridViewColumn col in dgv.Columns)
                    {
                        if (col.DataPropertyName == sortPropertyName)
                        {
                            writer.WriteAttributeString("sortorder", dataSource.CurrentSortOrder.ToString());

                            writer.WriteAttributeString("sortcolumn", col.Index.ToString());
                            writer.WriteAttributeString("sortcolumn_name", sortPropertyName); //save sort column name
                            break;
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Mirrors ReadResourceIOSortAttributes by writing index-only input_ and output_ attribute
        /// pairs. Either pair is omitted when its list is unsorted or when no column carries its
        /// sort property.
        /// </summary>
        void WriteResourceIOSortAttributes(XmlTextWriter writer, DynamicTableGridView dgv, ISortableBindingList dataSource1, ISortableBindingList dataSource2)
        {
            if (Config.EnableColumnSorts && dataSource1.CurrentSortOrder != System.Windows.Forms.SortOrder.None)
            {
                string sortName = dataSource1.SortPropertyName;
                foreach (DataGridViewColumn col in dgv.Columns)//Src/Dest tables cannot have dynamic tag columns, so static columns only
                {
                    if (col.DataPropertyName == sortName)
                    {
                        writer.WriteAttributeString("input_sortorder", dataSource1.CurrentSortOrder.ToString());
                        writer.WriteAttributeString("input_sortcolumn", col.Index.ToString());
                        break;
                    }
                }
            }

            if (Config.EnableColumnSorts && dataSource2.CurrentSortOrder != System.Windows.Forms.SortOrder.None)
            {
                string sortName = dataSource2.SortPropertyName;
                foreach (DataGridViewColumn col in dgv.Columns)//Src/Dest tables cannot have dynamic tag columns, so static columns only
                {
                    if (col.DataPropertyName == sortName)
                    {
                        writer.WriteAttributeString("output_sortorder", dataSource2.CurrentSortOrder.ToString());
                        writer.WriteAttributeString("output_sortcolumn", col.Index.ToString());
                        break;
                    }
                }
            }
        }

        public enum SessionPropertyType : int
        {
            LIB_VERSION = 0,
            LIB_NAME = 1,
            LIB_DESCRIPTION = 2,
            LIB_NOTES = 3,
            DA_NAME = 4,
            AUTOMERGE = 5,
            ACTIVE_TSI_MERGE = 6,
        };

        /// <summary>
        /// These lists are static, so every Session shares them and they keep their contents across
        /// sessions in one process.
        /// </summary>
        public static BindingList<OptionParameterEntry> optionEntries = new BindingList<OptionParameterEntry>();
        public static BindingList<SessionMetadataEntry> metadataEntries = new BindingList<SessionMetadataEntry>();

        static SessionProperties libraryProperties = new SessionProperties();
        public static BindingList<TSIActiveMergeEntry> tsiActiveEntryAfterMerge = new BindingList<TSIActiveMergeEntry>();

        public static void PrintGridViewRowCount(string function, string line)
        {
        }




        /// <summary>
        /// Does nothing when no backup folder is configured, and creates the folder when it is
        /// missing. A missing source file is skipped without error.
        /// </summary>
        public static void BackupSession()
        {

            if (String.IsNullOrEmpty(Config.BackupFilesFolder))
                return;
            string Path;
            if (!Directory.Exists(Config.BackupFilesFolder))
            {
                Directory.CreateDirectory(Config.BackupFilesFolder);
            }

            // The trailing backslash is required because the backup path is built by plain string
            // concatenation; for example, folder C:\Bak, session show.tc2 at 14:05:09 gives
            // C:\Bak\show-20240101_140509 plus the default extension.
            Path = Utils.GetDirectoryWithTrailingBackslash(Config.BackupFilesFolder);

            var dt = DateTime.Now;
            // 24-hour stamp, so a morning and an evening backup get different names.
            string dts = dt.ToString("yyyyMMdd_HHmmss");

            // Rechecked after CreateDirectory; if the folder still does not exist, no copy is
            // attempted.
            if (Directory.Exists(Config.BackupFilesFolder))
            {
                // A local session is copied straight from Filename. When the configuration goes to
                // Redis, the copy is taken instead from the local temp folder joined with
                // Filename.
                if (!Config.SendCFGToRedis)
                {
                    if (File.Exists(Session.Filename))//copy to backup folder
                    {
                        string sessionFile = System.IO.Path.GetFileNameWithoutExtension(Session.Filename);
                        // Two backups within the same second share a name; the later one replaces it.
                        File.Copy(Session.Filename, (Path + sessionFile + "-" + dts + Constants.tc2File_default_extension), true);
                    }
                }
                else
                {
                    // The backup name uses the same name-stamp-extension pattern as the local
                    // branch, so both modes produce the same kind of backup file.
                    string sessionFile = System.IO.Path.GetFileNameWithoutExtension(Filename);
                    string downloaded_sessionFile = Utils.ConcatenatePathAndFile(Config.LocalTempFolder, Filename);
                    string path_widthSessionFileName = Path + sessionFile + "-" + dts + Constants.tc2File_default_extension;
                    // If the file is not present in the temp folder, no backup is written for this
                    // session.
                    if (File.Exists(downloaded_sessionFile))//copy to backup folder
                        File.Copy(downloaded_sessionFile, path_widthSessionFileName, true);
                }
            }
        }

        private delegate void AddSourceDelegate(String s, DynamicColumnInfo dci, string sourceName, string idName, string levelName);

    }
}
