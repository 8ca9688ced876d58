/*
 * Pairs a line-number list item with a text list item for display. DiffViews is an observable
 * collection that also carries a separate plain list, seeded with one header pair.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace IISAutoDeployment
{
    public class DiffView
    {
        public readonly ListViewItem LineNumber;
        public readonly ListViewItem TextLine;

        public DiffView(ListViewItem lineNumber, ListViewItem textLine)
        {
            // When both arguments are null, the pair becomes a header row with the captions "Line
            // #" and "Text". If only one is null, that null is stored as is.
            if (lineNumber == null && textLine == null)
            {
                LineNumber = new ListViewItem { Content = "Line #" };
                TextLine = new ListViewItem { Content = "Text" };
                return;
            }
            LineNumber = lineNumber;
            TextLine = textLine;
        }
        /// <summary>
        /// Text and Line hand the text item and the number item back as plain objects.
        /// </summary>
        public object Text
        {
            get { return TextLine; }
        }

        public object Line
        {
            get { return LineNumber; }
        }
    }

    public class DiffViews : ObservableCollection<DiffView>
    {
        public IList<DiffView> DiffViewsList;

        public DiffViews()
        {
            DiffViewsList = new List<DiffView> { new DiffView(null, null) };
        }
    }
}
