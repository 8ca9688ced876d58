/*
 * Collects the name of a secondary node and an optional alternative backup folder. The OK and
 * Cancel handlers do not close the window. Instead they collapse and disable it and set public
 * fields, which the caller reads afterwards. The folder picker starts at the node's drive share,
 * built from the node name and drive letter.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace IISAutoDeployment
{
    /// <summary>
    /// Interaction logic for SecondaryNodeInput.xaml
    /// </summary>
    public partial class SecondaryNodeInput
    {
        public string SecondaryNodeName;
        public string AlternativeBackupLocation;
        public bool Canceled = false;
        public SecondaryNodeInput()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Restores the inputs to their defaults: box unchecked, empty fields, drive "D". It leaves
        /// Canceled and visibility alone, so the caller can clear the form on its own.
        /// </summary>
        public void CanceledOutside()
        {
            altBackChecked.IsChecked = false;
            NodeName.Text = "";
            BackupFileNameTextBlock.Text = "";
            BackupDrive.Text = "D";
        }
        private void IISNodeButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(NodeName.Text))
            {
                System.Windows.MessageBox.Show("Please enter FQN of secondary node");
                return;
            }
           
            SecondaryNodeName = NodeName.Text;
            // The backup location is whatever the text block holds, which stays empty unless a
            // folder was picked.
            AlternativeBackupLocation = BackupFileNameTextBlock.Text;
            Canceled = false;
            Visibility = Visibility.Collapsed;
            IsEnabled = false;
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            CanceledOutside();
            Canceled = true;
            Visibility = Visibility.Collapsed;
            IsEnabled = false;
        }

        private void BackupSelectFileButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(NodeName.Text))
            {
                System.Windows.MessageBox.Show("Please enter FQN of secondary node");
                return;
            }
            // A folder can be picked only with the box checked and a drive of at most one
            // character. An empty drive also passes. For node "srv01" and drive "E", the picker
            // opens at \\srv01\E$\.
            if (altBackChecked.IsChecked != true)
            {
                System.Windows.MessageBox.Show("Please check box");
            }
            else if (BackupDrive.Text.Length > 1)
            {
                System.Windows.MessageBox.Show("Please enter only a drive letter in the Set Drive box");
            }
            else
            {
                var ofd = new FolderBrowserDialog
                              {
                                  SelectedPath =
                                      @"\\" + NodeName.Text + @"\" + BackupDrive.Text + @"$\"
                              };
                // The path is stored only when the dialog returns OK, so cancelling the picker
                // keeps any earlier choice.
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    BackupFileNameTextBlock.Text = ofd.SelectedPath;
                }
            }
        }
    }
}
