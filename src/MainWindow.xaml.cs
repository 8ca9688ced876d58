namespace IISAutoDeployment
{
	public partial class MainWindow : System.Windows.Window
	{
		private static readonly global::IISAutoDeployment.Worker Worker = new global::IISAutoDeployment.Worker();

		private global::System.Windows.Media.Brush _saveBackground;

		private readonly global::System.ComponentModel.BackgroundWorker _backgroundWorker = new global::System.ComponentModel.BackgroundWorker();

		private readonly global::IISAutoDeployment.SecondaryNodeInput _nodeInput = new global::IISAutoDeployment.SecondaryNodeInput();

		private bool _hasRan;

		private bool _hasClicked;

		private string _iisSecondaryNode;

		private string _altRemoteBackupLocation;

		public MainWindow()
		{
			this.InitializeComponent();
			global::System.Collections.Generic.List<global::Microsoft.Web.Administration.Site> sites = global::IISAutoDeployment.MainWindow.Worker.Sites;
			global::System.Action<global::Microsoft.Web.Administration.Site> obj = delegate(global::Microsoft.Web.Administration.Site x)
			{
				if (!x.Name.Contains("Maint"))
				{
					this.TargetSitesComboBox.Items.Add(x.Name);
				}
			};
			sites.ForEach(obj);
			this.MaintPageComboBox.Items.Add(global::System.Linq.Enumerable.FirstOrDefault<global::Microsoft.Web.Administration.Site>(global::IISAutoDeployment.MainWindow.Worker.Sites, (global::System.Func<global::Microsoft.Web.Administration.Site, bool>)((global::Microsoft.Web.Administration.Site x) => x.Name.Contains("Maint"))));
			this.MaintPageComboBox.Items.Add("Staging/Internal/No Maintenance Page Needed");
			this._backgroundWorker.WorkerReportsProgress = true;
			this._backgroundWorker.WorkerSupportsCancellation = false;
			this._backgroundWorker.DoWork += new global::System.ComponentModel.DoWorkEventHandler(bw_DoWork);
			this._backgroundWorker.ProgressChanged += new global::System.ComponentModel.ProgressChangedEventHandler(this.bw_ProgressChanged);
			this._backgroundWorker.RunWorkerCompleted += new global::System.ComponentModel.RunWorkerCompletedEventHandler(this.bw_RunWorkerCompleted);
		}

		public void Window_Closed(object sender, global::System.Windows.RoutedEventArgs e)
		{
			this._nodeInput.Close();
			base.Close();
			global::System.Windows.Application.Current.Shutdown();
		}

		private void BackupSelectFileButton_OnClick(object sender, global::System.Windows.RoutedEventArgs e)
		{
			global::System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new global::System.Windows.Forms.FolderBrowserDialog();
			if (folderBrowserDialog.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
			{
				this.BackupFileNameTextBlock.Text = folderBrowserDialog.SelectedPath;
			}
		}

		private void MaintSelectFileButton_OnClick(object sender, global::System.Windows.RoutedEventArgs e)
		{
			global::Microsoft.Win32.OpenFileDialog openFileDialog = new global::Microsoft.Win32.OpenFileDialog();
			openFileDialog.ShowDialog();
			this.DeployPackageFileNameTextBlock.Text = openFileDialog.FileName;
		}

		private void IsLoadBalancedSite_OnClick(object sender, global::System.Windows.RoutedEventArgs e)
		{
			bool flag = this._hasClicked && this.IsLoadBalancedSite.IsChecked == true;
			if (!flag)
			{
				if (!this._nodeInput.IsEnabled && this._hasClicked)
				{
					this._nodeInput.CanceledOutside();
					this.IsLoadBalancedSite.IsChecked = false;
					this._iisSecondaryNode = null;
					this._hasClicked = false;
				}
				else
				{
					this._nodeInput.IsEnabled = true;
					this._nodeInput.Visibility = global::System.Windows.Visibility.Visible;
					this._nodeInput.ShowDialog();
					if (this._nodeInput.Canceled)
					{
						this.IsLoadBalancedSite.IsChecked = false;
					}
					else
					{
						this._iisSecondaryNode = this._nodeInput.SecondaryNodeName;
						this._altRemoteBackupLocation = this._nodeInput.AlternativeBackupLocation;
						this._hasClicked = true;
					}
				}
			}
			else
			{
				this.IsLoadBalancedSite.IsChecked = false;
				this._iisSecondaryNode = null;
				this._hasClicked = false;
			}
		}

		private void DeployButton_OnClick(object sender, global::System.Windows.RoutedEventArgs e)
		{
			bool flag = global::System.Windows.MessageBox.Show("DISCLAIMER: You confirm that a database backup has been taken for the selected sites targeted in this deployment", "Mandatory Check", global::System.Windows.MessageBoxButton.YesNo, global::System.Windows.MessageBoxImage.Exclamation, global::System.Windows.MessageBoxResult.Yes) == global::System.Windows.MessageBoxResult.No;
			if (flag)
			{
				global::System.Windows.MessageBox.Show("Cannot proceed unless backup has been taken and confirmed", "Help", global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Asterisk);
			}
			else
			{
				string text = this.TargetSitesComboBox.Text;
				string text2 = this.MaintPageComboBox.Text;
				string text3 = this.DeployPackageFileNameTextBlock.Text;
				string text4 = this.BackupFileNameTextBlock.Text;
				bool isInternal = this.IsInternalSite.IsChecked == true;
				bool isLoadBalanced = this.IsLoadBalancedSite.IsChecked == true;
				bool diff = this.RunDiff.IsChecked == true;
				bool sanity = this.RunSanityCheck.IsChecked == true;
				bool dependendies = this.CopyDependencies.IsChecked == true;
				bool flag2 = string.IsNullOrEmpty(text) || string.IsNullOrEmpty(text2) || string.IsNullOrEmpty(text3) || string.IsNullOrEmpty(text4);
				if (flag2)
				{
					global::System.Windows.MessageBox.Show("Please make sure all required items are selected");
				}
				else
				{
					if (!diff)
					{
						bool flag3 = global::System.Windows.MessageBox.Show("DISCLAIMER: By skipping the web.config analyzer you confirm that web.config for the selected site is correct", "Mandatory Check", global::System.Windows.MessageBoxButton.OKCancel, global::System.Windows.MessageBoxImage.Exclamation, global::System.Windows.MessageBoxResult.Cancel) == global::System.Windows.MessageBoxResult.Cancel;
						if (flag3)
						{
							return;
						}
					}
					bool hasRan = this._hasRan;
					if (hasRan)
					{
						this.DeployProgressBar.Value = 0.0;
						this.DeployProgressBar.Background = this._saveBackground;
						this._hasRan = false;
					}
					bool isBusy = this._backgroundWorker.IsBusy;
					if (!isBusy)
					{
						this._backgroundWorker.RunWorkerAsync(new global::IISAutoDeployment.WorkerInfo(new global::System.Collections.Generic.Dictionary<string, string>
						{
							{
								"site",
								text
							},
							{
								"maintPage",
								text2
							},
							{
								"deploymentPackage",
								text3
							},
							{
								"backupFolder",
								text4
							},
							{
								"isInternal",
								isInternal.ToString()
							},
							{
								"isLoadBalanced",
								isLoadBalanced.ToString()
							},
							{
								"secondaryNode",
								this._iisSecondaryNode
							},
							{
								"altRemoteBackupLocation",
								this._altRemoteBackupLocation
							},
							{
								"runDiff",
								diff.ToString()
							},
							{
								"runSanityCheck",
								sanity.ToString()
							},
							{
								"copyDependencies",
								dependendies.ToString()
							}
						}, base.Dispatcher));
					}
				}
			}
		}

		private static void bw_DoWork(object sender, global::System.ComponentModel.DoWorkEventArgs e)
		{
			global::IISAutoDeployment.Worker worker = new global::IISAutoDeployment.Worker();
			bool flag = true;
			global::System.ComponentModel.BackgroundWorker backgroundWorker = sender as global::System.ComponentModel.BackgroundWorker;
			bool flag2 = backgroundWorker == null;
			if (!flag2)
			{
				global::IISAutoDeployment.WorkerInfo workerInfo = e.Argument as global::IISAutoDeployment.WorkerInfo;
				bool flag3 = workerInfo == null;
				if (!flag3)
				{
					global::System.Collections.Generic.Dictionary<string, string> args = workerInfo.Args;
					bool flag4 = args == null;
					if (!flag4)
					{
						string s = args["site"];
						string text = args["maintPage"];
						string s2 = args["deploymentPackage"];
						string s3 = args["backupFolder"];
						string s4 = args["isInternal"];
						string s5 = args["isLoadBalanced"];
						string s6 = args["secondaryNode"];
						string s7 = args["altRemoteBackupLocation"];
						string s8 = args["runDiff"];
						string s9 = args["runSanityCheck"];
						string s10 = args["copyDependencies"];
						bool flag5 = s5.Contains("True");
						if (flag5)
						{
							worker.RemoteWorker(s6);
							flag = false;
						}
						backgroundWorker.ReportProgress(5);
						global::System.Threading.Thread.Sleep(1000);
						worker.SiteCommand(s, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Stop, null, null);
						worker.SiteCommand(s, flag ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.StopRemoteSite, null, s6);
						bool flag6 = !text.Contains("Staging/Internal/No Maintenance Page Needed");
						if (flag6)
						{
							backgroundWorker.ReportProgress(10);
							global::System.Threading.Thread.Sleep(1000);
							worker.SiteCommand(text, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Start, null, null);
							worker.SiteCommand(text, flag ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.StartRemoteSite, null, s6);
						}
						backgroundWorker.ReportProgress(19);
						worker.SiteCommand(s, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Backup, s3, null);
						worker.SiteCommand(s, flag ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.BackupRemoteSite, string.IsNullOrEmpty(s7) ? s3 : s7, s6);
						backgroundWorker.ReportProgress(50);
						bool flag7 = !worker.Unzip(s2, s9);
						if (flag7)
						{
							throw new global::System.Exception("Deployment package unzip Failed");
						}
						bool flag8 = s8.Contains("True");
						if (flag8)
						{
							backgroundWorker.ReportProgress(55);
							global::System.Threading.Thread.Sleep(1000);
							global::IISAutoDeployment.DiffViewResults textDiff = worker.TextDiff(s3);
							bool flag9 = textDiff == null;
							if (flag9)
							{
								throw new global::System.Exception("Text Diff Failed");
							}
							bool firstTimeDeploy = textDiff.FirstTimeDeploy;
							if (firstTimeDeploy)
							{
								global::System.Windows.MessageBox.Show("No diff possible since this is a first-time deployment", "Skipping Diff", global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Asterisk);
							}
							else
							{
								workerInfo.Dispatcher.Invoke(new global::System.Action(delegate
								{
									global::IISAutoDeployment.DiffResultsWindow diffResultsWindow = new global::IISAutoDeployment.DiffResultsWindow(textDiff.FileA, textDiff.FileB, textDiff.ArrayList, textDiff.Time);
									diffResultsWindow.ShowDialog();
								}), new object[0]);
								bool flag10 = global::System.Windows.MessageBox.Show("DISCLAIMER: You confirm that the web.config is correct for the selected sites targeted in this deployment", "Mandatory Check", global::System.Windows.MessageBoxButton.YesNo, global::System.Windows.MessageBoxImage.Exclamation, global::System.Windows.MessageBoxResult.Yes) == global::System.Windows.MessageBoxResult.No;
								if (flag10)
								{
									throw new global::System.Exception("Cancel");
								}
							}
						}
						backgroundWorker.ReportProgress(60);
						worker.SiteCommand(s, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Deploy, null, null);
						worker.SiteCommand(s, flag ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.DeployRemoteSite, null, s6);
						bool flag11 = s10.Contains("True");
						if (flag11)
						{
							backgroundWorker.ReportProgress(75);
							global::System.Threading.Thread.Sleep(1000);
							bool flag12 = !worker.SiteCommand(s, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Dependencies, null, null);
							if (flag12)
							{
								global::System.Windows.MessageBox.Show("Could not copy BLB files. Check source directory and copy files manually", "Skipping Dependency Copy", global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Asterisk);
							}
							bool flag13 = !worker.SiteCommand(s, flag ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.DependenciesRemoteSite, null, s6);
							if (flag13)
							{
								global::System.Windows.MessageBox.Show("Could not copy BLB files on secondary Node. Check source directory and copy files manually", "Skipping Dependency Copy", global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Asterisk);
							}
						}
						backgroundWorker.ReportProgress(85);
						global::System.Threading.Thread.Sleep(1000);
						bool flag14 = !text.Contains("Staging/Internal/No Maintenance Page Needed");
						if (flag14)
						{
							worker.SiteCommand(text, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Stop, null, null);
							worker.SiteCommand(text, flag ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.StopRemoteSite, null, s6);
							backgroundWorker.ReportProgress(90);
						}
						worker.SiteCommand(s, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Start, null, null);
						worker.SiteCommand(s, flag ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.StartRemoteSite, null, s6);
						backgroundWorker.ReportProgress(95);
						bool flag15 = s4.Contains("False");
						if (flag15)
						{
							worker.SiteCommand(s, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Browse, null, null);
						}
					}
				}
			}
		}

		private void bw_ProgressChanged(object sender, global::System.ComponentModel.ProgressChangedEventArgs e)
		{
			int progressPercentage = e.ProgressPercentage;
			switch (progressPercentage)
			{
			case 0:
				this.DeploymentStatusTextBlock.Text = "Deployment Stopped";
				break;
			case 5:
				this.DeploymentStatusTextBlock.Text = "Stop the site";
				break;
			case 10:
				this.DeploymentStatusTextBlock.Text = "Start Maintenance Page";
				break;
			case 19:
				this.DeploymentStatusTextBlock.Text = "Backing up site";
				break;
			case 50:
				this.DeploymentStatusTextBlock.Text = "Unzip deployment package";
				break;
			case 55:
				this.DeploymentStatusTextBlock.Text = "Run Diff on web.configs";
				break;
			case 60:
				this.DeploymentStatusTextBlock.Text = "Deploy new site code";
				break;
			case 75:
				this.DeploymentStatusTextBlock.Text = "Copying Dependencies";
				break;
			case 85:
				this.DeploymentStatusTextBlock.Text = "Bring up site and recycle AppPool";
				break;
			}
			this.DeployProgressBar.Value = (double)e.ProgressPercentage;
		}

		private void bw_RunWorkerCompleted(object sender, global::System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			this._saveBackground = this.DeployProgressBar.Background;
			bool flag = e.Error != null;
			if (flag)
			{
				this.DeployProgressBar.Background = new global::System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Colors.Red);
				bool flag2 = e.Error.Message.Contains("Cancel");
				if (flag2)
				{
					this.DeploymentStatusTextBlock.Text = "Canceled";
				}
				else
				{
					this.DeploymentStatusTextBlock.Text = e.Error.Message;
					global::System.Windows.MessageBox.Show("Error: " + e.Error.Message);
				}
			}
			else
			{
				this.DeployProgressBar.Value = 100.0;
				this.DeploymentStatusTextBlock.Text = "Completed";
			}
			this._hasRan = true;
		}
	}
}
