/*
 * Builds a side-by-side diff display. The constructor walks the diff spans in order and, for each
 * line of a span, appends one text item to the backup list and one to the deploy list. Each item
 * is coloured by the span's status. Because every step appends to both lists together, the lists
 * stay equal in length and row k of one lines up with row k of the other. The two selection
 * handlers rely on this to mirror a selection from one list onto the other. After the lists are
 * filled, a message box reports how many lines changed.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DifferenceEngine;

namespace IISAutoDeployment
{
    /// <summary>
    /// Interaction logic for DiffResultsWindow.xaml
    /// </summary>
    public partial class DiffResultsWindow
    {
        public DiffResultsWindow(DiffListTextFile backupSource, DiffListTextFile deploySource, ArrayList diffLines,
                                 double seconds)
        {
            InitializeComponent();
            // The "#0.00" format keeps at least one integer digit and two decimals, so 3.456
            // seconds gives "Results: 3.46 secs.".
            Title = "Results: " + seconds.ToString("#0.00") + " secs.";
            // n is a running 1-based row number shared across all spans. changes counts rows, not
            // spans, and only rows outside NoChange spans.
            int n = 1;
            int changes = 0;
            // SourceIndex and DestIndex are each span's first line in the backup and deploy files,
            // and i is the offset into the span.
            foreach (DiffResultSpan diffResultSpan in diffLines)
            {
                ListViewItem nLine, nLine2, oLine, oLine2;
                switch (diffResultSpan.Status)
                {
                    case DiffResultSpanStatus.NoChange:
                        {
                            for (int i = 0; i < diffResultSpan.Length; i++)
                            {
                                nLine = new ListViewItem
                                            {
                                                Content = n.ToString("00000"),
                                                Background = new SolidColorBrush(Colors.White)
                                            };
                                // GetByIndex yields an object, so it is cast to TextLine to read
                                // its Line text.
                                var backup =
                                    (TextLine)
                                    (backupSource.GetByIndex(diffResultSpan.SourceIndex + i));
                                nLine2 = new ListViewItem {Content = backup.Line, Background = new SolidColorBrush(Colors.White)};
                                oLine = new ListViewItem
                                            {
                                                Content = n.ToString("00000"),
                                                Background = new SolidColorBrush(Colors.White)
                                            };
                                var deploy =
                                    (TextLine)
                                    (deploySource.GetByIndex(diffResultSpan.DestIndex + i));
                                oLine2 = new ListViewItem {Content = deploy.Line, Background = new SolidColorBrush(Colors.White)};
                                BackupTextLineView.Items.Add(nLine2);
                                DeployTextLineView.Items.Add(oLine2);
                                n++;
                            }
                        }
                        break;

                    // Lines only in the backup appear in red. They are paired with an empty red
                    // row on the deploy side so later rows stay aligned. DestIndex is not read
                    // here.
                    case DiffResultSpanStatus.DeleteSource:
                        {
                            for (int i = 0; i < diffResultSpan.Length; i++)
                            {
                                nLine = new ListViewItem
                                            {
                                                Content = n.ToString("00000"),
                                                Background = new SolidColorBrush(Colors.Red)
                                            };
                                var backup =
                                    (TextLine)
                                    (backupSource.GetByIndex(diffResultSpan.SourceIndex + i));
                                nLine2 = new ListViewItem {Content = backup.Line, Background = new SolidColorBrush(Colors.Red)};
                                oLine = new ListViewItem
                                            {
                                                Content = n.ToString("00000"),
                                                Background = new SolidColorBrush(Colors.LightGray)
                                            };
                                oLine2 = new ListViewItem {Content = "", Background = new SolidColorBrush(Colors.Red)};
                                BackupTextLineView.Items.Add(nLine2);
                                DeployTextLineView.Items.Add(oLine2);
                                n++;
                                changes++;
                            }
                        }
                        break;

                    // Lines only in the deployment get an empty light-gray placeholder on the
                    // backup side and their own text on light green. SourceIndex is not read here.
                    case DiffResultSpanStatus.AddDestination:
                        {
                            for (int i = 0; i < diffResultSpan.Length; i++)
                            {
                                nLine = new ListViewItem
                                            {
                                                Content = n.ToString("00000"),
                                                Background = new SolidColorBrush(Colors.LightGray)
                                            };
                                nLine2 = new ListViewItem
                                             {
                                                 Content = "",
                                                 Background = new SolidColorBrush(Colors.LightGray)
                                             };
                                oLine = new ListViewItem
                                            {
                                                Content = n.ToString("00000"),
                                                Background = new SolidColorBrush(Colors.LightGreen)
                                            };
                                var deploy = (TextLine) (deploySource.GetByIndex(diffResultSpan.DestIndex + i));
                                oLine2 = new ListViewItem
                                             {
                                                 Content = deploy.Line,
                                                 Background = new SolidColorBrush(Colors.LightGreen)
                                             };
                                BackupTextLineView.Items.Add(nLine2);
                                DeployTextLineView.Items.Add(oLine2);
                                n++;
                                changes++;
                            }
                        }
                        break;

                    // Replaced lines take one row per line of the span: old text in red on the
                    // left, new text in light green on the right. A span of Length 2 adds 2 to
                    // changes.
                    case DiffResultSpanStatus.Replace:
                        {
                            for (int i = 0; i < diffResultSpan.Length; i++)
                            {
                                nLine = new ListViewItem
                                            {
                                                Content = n.ToString("00000"),
                                                Background = new SolidColorBrush(Colors.Red)
                                            };
                                var backup =
                                    (TextLine)
                                    (backupSource.GetByIndex(diffResultSpan.SourceIndex + i));
                                nLine2 = new ListViewItem {Content = backup.Line, Background = new SolidColorBrush(Colors.Red)};
                                oLine = new ListViewItem
                                            {
                                                Content = n.ToString("00000"),
                                                Background = new SolidColorBrush(Colors.LightGreen)
                                            };
                                var deploy =
                                    (TextLine)
                                    (deploySource.GetByIndex(diffResultSpan.DestIndex + i));
                                oLine2 = new ListViewItem
                                             {
                                                 Content = deploy.Line,
                                                 Background = new SolidColorBrush(Colors.LightGreen)
                                             };
                                BackupTextLineView.Items.Add(nLine2);
                                DeployTextLineView.Items.Add(oLine2);
                                n++;
                                changes++;
                            }
                        }
                        break;
                }
            }
            // MessageBox.Show is modal, so the constructor does not return until the user
            // dismisses it. A 3-line Replace span plus a 1-line DeleteSource span reports 4
            // changes.
            MessageBox.Show("There are " + changes + " changes between the backup and deployment files",
                            "Summary of diff results", MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
        }


        /// <summary>
        /// Selects and focuses the deploy row at the same index as the backup selection. This
        /// depends on the equal list lengths built in the constructor. An empty selection returns
        /// early because SelectedIndex would then be -1, which is no valid row.
        /// </summary>
        private void BackupView2_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (BackupTextLineView.SelectedItems.Count <= 0) return;
            ((ListViewItem) DeployTextLineView.Items.GetItemAt(BackupTextLineView.SelectedIndex)).IsSelected
                = true;
            ((ListViewItem)DeployTextLineView.Items.GetItemAt(BackupTextLineView.SelectedIndex)).Focus();
        }

        /// <summary>
        /// Mirror of the handler above: the deploy list's selected index picks and focuses the same
        /// row in the backup list, again returning early when nothing is selected.
        /// </summary>
        private void DeployView2_OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (DeployTextLineView.SelectedItems.Count <= 0) return;
            ((ListViewItem)BackupTextLineView.Items.GetItemAt(DeployTextLineView.SelectedIndex)).IsSelected
                = true;
            ((ListViewItem)BackupTextLineView.Items.GetItemAt(DeployTextLineView.SelectedIndex)).Focus();
        }

    }
}
