/*
 * Declares the contracts for monitor controls, port-bound objects, raw expressions, sortable
 * lists, table entries, tally map components and temporary sort keys, so other code can work with
 * them by interface. Each member fixes only a signature. For example, ISortableBindingList keeps
 * setting pending sort properties apart from applying them, and ITableEntry pairs a settable
 * primary key with a read-only key type.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    internal interface IMonitorControl
    {
        MonitorControl GetMonitorControl();

        string ControlDescription { get; set; }

        string ControlStyleName { get; set; }

        /// <summary>
        /// This property is write-only: the expression is set as a string and read back through
        /// GetControlExpression as a ControlExpression object.
        /// </summary>
        string ControlExpression { set; }

        ControlExpression GetControlExpression();

        DescriptiveExpression GetExpressionLevelParameters();

        DescriptiveExpression GetSecondaryDescriptionLevelParameters();

        DescriptiveExpression GetDescriptionLevelParameters();

        DescriptiveExpression GetTallyMapInputLabelParameters();

        void ApplyPredefinedObjectParameters(MonitorControl mc);

        /// <summary>
        /// Declared alongside RestoreStyleParameters and the
        /// GetOriginalStyleControl/ResetOriginalStyleControl pair. How these calls combine is left
        /// to each implementation.
        /// </summary>
        void BackupStyleParameters();

        void RestoreStyleParameters();

        MonitorControl GetOriginalStyleControl();

        void ResetOriginalStyleControl();
    }

    internal interface IPortDevice
    {
        PortDevice Port { get; set; }
    }

    internal interface IRawExpression
    {
        void UpdateRawExpression();
    }

    public interface ISortableBindingList
    {
        int Find(string property, object key);

        int Find(string property, object key, int startItemIdx);

        bool HasPendingSortProperties();

        IList GetUnsortedList();

        void ApplyPendingSort();

        void SetPendingSortProperties(string sortMemberName, SortOrder sortOrder);

        void ApplySort(string sortMemberName, SortOrder sortOrder);

        string SortPropertyName { get; }

        SortOrder CurrentSortOrder { get; }

        int Count { get; }

        bool HasPendingDynamicSortProperties { get; set; }

        int DynamicColSortPropIndex { get; set; }

        SortOrder DynamicColSortOrder { get; set; }
    }

    public interface ITableEntry
    {
        string PrimaryKey { get; set; }

        string DisplayedName { get; }

        string PrimaryName { get; }

        bool ReadOnly { get; set; }

        PrimaryKeyType PrimaryKeyType { get; }

        void CopyTo(TableEntry e);

        string EntryInfo { get; }
    }

    public interface ITallyMapComponent
    {
        void HighlightItem(int i);

        void SetParentControl(TallyMapScrollControl parentCtl);

        /// <summary>
        /// Optional-parameter defaults on an interface method apply only when the call goes through
        /// the interface type. A call through an implementing class uses that class's own defaults,
        /// if it has any.
        /// </summary>
        Point MoveViewingWindow(int x, int y, bool limitToOverlay = false, TallyMapScrollControl.MoveResult result = null);

        void Unselect();

        void Unhighlight();

        void OnMouseClick(MouseEventArgs e);

        void OnMouseDown(MouseEventArgs e);

        void OnMouseDoubleClick(MouseEventArgs e);

        void OnDragOver(DragEventArgs drgevent);

        void OnDragLeave(EventArgs e);

        void OnDragEnter(DragEventArgs drgevent);

        void OnDragDrop(DragEventArgs drgevent);
    }

    public interface ITempSortIndex
    {
        string TempSortIndex { get; set; }
    }
}
