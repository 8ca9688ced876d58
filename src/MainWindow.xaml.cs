/*
 * Drives a WPF deployment of an IIS site. The window lists sites from a shared Worker and collects
 * a deployment package, a backup folder, a maintenance page and option flags. After confirmation
 * prompts, it packs them into a string dictionary inside a WorkerInfo. A BackgroundWorker runs
 * bw_DoWork on a thread-pool thread, which creates its own Worker and walks through stop,
 * maintenance page, backup, unzip, optional diff, deploy, dependencies and restart. When load
 * balancing is on, it mirrors each step on a secondary node. Progress numbers drive the status
 * text and bar, and the completion handler reports success, cancel or error and marks the bar for
 * reset on the next run.
 */
namespace IISAutoDeployment
{
	public partial class MainWindow : System.Windows.Window
	{
		/// <summary>
		/// Shared instance used only to list sites when the window is built; the deployment itself
		/// runs on a separate Worker created in bw_DoWork.
		/// </summary>
		private static readonly global::IISAutoDeployment.Worker Worker = new global::IISAutoDeployment.Worker();

		/// <summary>
		/// Progress bar brush saved each time a run completes, before an error turns the bar red,
		/// so the next deploy can restore it.
		/// </summary>
		private global::System.Windows.Media.Brush _saveBackground;

		private readonly global::System.ComponentModel.BackgroundWorker _backgroundWorker = new global::System.ComponentModel.BackgroundWorker();

		private readonly global::IISAutoDeployment.SecondaryNodeInput _nodeInput = new global::IISAutoDeployment.SecondaryNodeInput();

		/// <summary>
		/// Set after every completed run; the next deploy click checks it to reset the bar value
		/// and background.
		/// </summary>
		private bool _hasRan;

		/// <summary>
		/// True once the secondary-node dialog returned without cancel; together with the checkbox
		/// state it decides whether a click opens the dialog or clears the load-balancing choice.
		/// </summary>
		private bool _hasClicked;

		/// <summary>
		/// Secondary node name from the dialog; null when load balancing is off, and passed as-is
		/// into the worker arguments.
		/// </summary>
		private string _iisSecondaryNode;

		/// <summary>
		/// Alternative backup path from the dialog; unchecking the box does not clear it, so it
		/// keeps its last value and is still passed to the worker.
		/// </summary>
		private string _altRemoteBackupLocation;

		public MainWindow()
		{
			this.InitializeComponent();
			// Every site whose name does not contain Maint becomes a deploy target; names
			// containing Maint are left for the maintenance-page list.
			global::IISAutoDeployment.MainWindow.Worker.Sites.ForEach(delegate(global::Microsoft.Web.Administration.Site x)
			{
				if (!x.Name.Contains("Maint"))
				{
					this.TargetSitesComboBox.Items.Add(x.Name);
				}
			});
			// The first site whose name contains Maint, plus a fixed entry whose exact text
			// bw_DoWork looks for to skip starting and stopping a maintenance page.
			this.MaintPageComboBox.Items.Add(global::System.Linq.Enumerable.FirstOrDefault(global::IISAutoDeployment.MainWindow.Worker.Sites, x => x.Name.Contains("Maint")));
			this.MaintPageComboBox.Items.Add("Staging/Internal/No Maintenance Page Needed");
			// Progress reporting must be on, or ReportProgress in bw_DoWork throws; with
			// cancellation off, a run ends only by finishing or throwing.
			this._backgroundWorker.WorkerReportsProgress = true;
			this._backgroundWorker.WorkerSupportsCancellation = false;
			this._backgroundWorker.DoWork += new global::System.ComponentModel.DoWorkEventHandler(bw_DoWork);
			this._backgroundWorker.ProgressChanged += new global::System.ComponentModel.ProgressChangedEventHandler(this.bw_ProgressChanged);
			this._backgroundWorker.RunWorkerCompleted += new global::System.ComponentModel.RunWorkerCompletedEventHandler(this.bw_RunWorkerCompleted);
		}

		public void Window_Closed(object sender, global::System.Windows.RoutedEventArgs e)
		{
			// Closes the secondary-node window too, then Shutdown ends the application even if
			// other windows remain open.
			this._nodeInput.Close();
			base.Close();
			global::System.Windows.Application.Current.Shutdown();
		}

		private void BackupSelectFileButton_OnClick(object sender, global::System.Windows.RoutedEventArgs e)
		{
			global::System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new global::System.Windows.Forms.FolderBrowserDialog();
			// Only an OK result replaces the backup path; cancelling keeps the previous one.
			if (folderBrowserDialog.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
			{
				this.BackupFileNameTextBlock.Text = folderBrowserDialog.SelectedPath;
			}
		}

		private void MaintSelectFileButton_OnClick(object sender, global::System.Windows.RoutedEventArgs e)
		{
			global::Microsoft.Win32.OpenFileDialog openFileDialog = new global::Microsoft.Win32.OpenFileDialog();
			// The dialog result is not checked; on cancel FileName is empty, which clears the
			// package path so the deploy validation refuses to run.
			openFileDialog.ShowDialog();
			this.DeployPackageFileNameTextBlock.Text = openFileDialog.FileName;
		}

		private void IsLoadBalancedSite_OnClick(object sender, global::System.Windows.RoutedEventArgs e)
		{
			// A click toggles IsChecked before this handler runs. On the first click the box
			// becomes checked with _hasClicked false, so the dialog opens. Unchecking after a
			// confirmed choice also enters this branch, and the outcome then depends on whether
			// the node window is enabled. The else branch runs only when _hasClicked is true and
			// the box ends up checked.
			if (!this._hasClicked || this.IsLoadBalancedSite.IsChecked != true)
			{
				// A disabled node window after a confirmed choice leads to CanceledOutside on that
				// window and a reset of the checkbox, node name and flag.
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
					// ShowDialog blocks until the node window closes; its Canceled flag then
					// decides whether the entered values are kept.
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
			// The database-backup confirmation comes first; answering No stops here before any
			// input is read.
			if (global::System.Windows.MessageBox.Show("DISCLAIMER: You confirm that a database backup has been taken for the selected sites targeted in this deployment", "Mandatory Check", global::System.Windows.MessageBoxButton.YesNo, global::System.Windows.MessageBoxImage.Exclamation, global::System.Windows.MessageBoxResult.Yes) == global::System.Windows.MessageBoxResult.No)
			{
				global::System.Windows.MessageBox.Show("Cannot proceed unless backup has been taken and confirmed", "Help", global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Asterisk);
			}
			else
			{
				string site = this.TargetSitesComboBox.Text;
				string maintPage = this.MaintPageComboBox.Text;
				string deploymentPackage = this.DeployPackageFileNameTextBlock.Text;
				string backupFolder = this.BackupFileNameTextBlock.Text;
				bool isInternal = this.IsInternalSite.IsChecked == true;
				bool isLoadBalanced = this.IsLoadBalancedSite.IsChecked == true;
				bool diff = this.RunDiff.IsChecked == true;
				bool sanity = this.RunSanityCheck.IsChecked == true;
				bool dependencies = this.CopyDependencies.IsChecked == true;
				// A maintenance page must be chosen even for staging; the fixed no-maintenance
				// entry fills that requirement, while the checkbox flags are optional.
				if (string.IsNullOrEmpty(site) || string.IsNullOrEmpty(maintPage) || string.IsNullOrEmpty(deploymentPackage) || string.IsNullOrEmpty(backupFolder))
				{
					global::System.Windows.MessageBox.Show("Please make sure all required items are selected");
				}
				else
				{
					// Skipping the web.config diff needs its own confirmation, which defaults to
					// Cancel and abandons the deploy.
					if (!diff)
					{
						if (global::System.Windows.MessageBox.Show("DISCLAIMER: By skipping the web.config analyzer you confirm that web.config for the selected site is correct", "Mandatory Check", global::System.Windows.MessageBoxButton.OKCancel, global::System.Windows.MessageBoxImage.Exclamation, global::System.Windows.MessageBoxResult.Cancel) == global::System.Windows.MessageBoxResult.Cancel)
						{
							return;
						}
					}
					// Restore the bar after a previous run, including the red error background and
					// the brush saved in bw_RunWorkerCompleted.
					if (this._hasRan)
					{
						this.DeployProgressBar.Value = 0.0;
						this.DeployProgressBar.Background = this._saveBackground;
						this._hasRan = false;
					}
					// A click while a run is in progress is ignored without a message.
					if (!this._backgroundWorker.IsBusy)
					{
						// Booleans travel as bool.ToString(), i.e. True or False, which bw_DoWork
						// tests with Contains; the dispatcher lets the background thread open the
						// diff window on the UI thread.
						this._backgroundWorker.RunWorkerAsync(new global::IISAutoDeployment.WorkerInfo(new global::System.Collections.Generic.Dictionary<string, string>
						{
							{
								"site",
								site
							},
							{
								"maintPage",
								maintPage
							},
							{
								"deploymentPackage",
								deploymentPackage
							},
							{
								"backupFolder",
								backupFolder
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
								dependencies.ToString()
							}
						}, base.Dispatcher));
					}
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. Any exception thrown here ends the run and arrives as
		/// e.Error in bw_RunWorkerCompleted, including the deliberate ones for a failed unzip, a
		/// failed diff or a declined confirmation.
		/// </summary>
		private static void bw_DoWork(object sender, global::System.ComponentModel.DoWorkEventArgs e)
		{
			global::IISAutoDeployment.Worker worker = new global::IISAutoDeployment.Worker();
			// Stays true unless load balancing is on; while true every remote command below is
			// sent as None, so each step acts on this machine only.
			bool singleNode = true;
			global::System.ComponentModel.BackgroundWorker backgroundWorker = sender as global::System.ComponentModel.BackgroundWorker;
			if (backgroundWorker != null)
			{
				global::IISAutoDeployment.WorkerInfo workerInfo = e.Argument as global::IISAutoDeployment.WorkerInfo;
				if (workerInfo != null)
				{
					global::System.Collections.Generic.Dictionary<string, string> args = workerInfo.Args;
					if (args != null)
					{
						// Indexing throws KeyNotFoundException for a missing key;
						// DeployButton_OnClick always supplies all eleven, though secondaryNode
						// and altRemoteBackupLocation may be null.
						string site = args["site"];
						string maintPage = args["maintPage"];
						string deploymentPackage = args["deploymentPackage"];
						string backupFolder = args["backupFolder"];
						string isInternal = args["isInternal"];
						string isLoadBalanced = args["isLoadBalanced"];
						string secondaryNode = args["secondaryNode"];
						string altRemoteBackupLocation = args["altRemoteBackupLocation"];
						string runDiff = args["runDiff"];
						string runSanityCheck = args["runSanityCheck"];
						string copyDependencies = args["copyDependencies"];
						if (isLoadBalanced.Contains("True"))
						{
							// The remote side is set up before any remote command is issued.
							worker.RemoteWorker(secondaryNode);
							singleNode = false;
						}
						backgroundWorker.ReportProgress(5);
						global::System.Threading.Thread.Sleep(1000);
						// Each step is a pair: the local command, then its remote twin (or None)
						// with the secondary node name.
						worker.SiteCommand(site, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Stop);
						worker.SiteCommand(site, singleNode ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.StopRemoteSite, null, secondaryNode);
						if (!maintPage.Contains("Staging/Internal/No Maintenance Page Needed"))
						{
							backgroundWorker.ReportProgress(10);
							global::System.Threading.Thread.Sleep(1000);
							worker.SiteCommand(maintPage, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Start);
							worker.SiteCommand(maintPage, singleNode ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.StartRemoteSite, null, secondaryNode);
						}
						backgroundWorker.ReportProgress(19);
						worker.SiteCommand(site, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Backup, backupFolder);
						// Remote backup goes to the alternative location when one was entered,
						// else to the same folder as the local backup; an empty alternative with
						// backupFolder D:\Backups sends D:\Backups to both.
						worker.SiteCommand(site, singleNode ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.BackupRemoteSite, string.IsNullOrEmpty(altRemoteBackupLocation) ? backupFolder : altRemoteBackupLocation, secondaryNode);
						backgroundWorker.ReportProgress(50);
						// Unzip gets the sanity-check flag as its True/False string; a false
						// result aborts before anything is deployed.
						if (!worker.Unzip(deploymentPackage, runSanityCheck))
						{
							throw new global::System.Exception("Deployment package unzip Failed");
						}
						if (runDiff.Contains("True"))
						{
							backgroundWorker.ReportProgress(55);
							global::System.Threading.Thread.Sleep(1000);
							// The diff is given the backup folder written in the backup step
							// above, so that step must run first.
							global::IISAutoDeployment.DiffViewResults textDiff = worker.TextDiff(backupFolder);
							if (textDiff == null)
							{
								throw new global::System.Exception("Text Diff Failed");
							}
							// A first-time deploy has nothing to compare, so the run continues
							// without the web.config confirmation.
							if (textDiff.FirstTimeDeploy)
							{
								global::System.Windows.MessageBox.Show("No diff possible since this is a first-time deployment", "Skipping Diff", global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Asterisk);
							}
							else
							{
								// WPF windows must be created on the UI thread, so the diff window
								// is built through the dispatcher; Invoke blocks this thread until
								// the dialog closes.
								workerInfo.Dispatcher.Invoke(new global::System.Action(delegate
								{
									global::IISAutoDeployment.DiffResultsWindow diffResultsWindow = new global::IISAutoDeployment.DiffResultsWindow(textDiff.FileA, textDiff.FileB, textDiff.DiffLines, textDiff.Time);
									diffResultsWindow.ShowDialog();
								}), new object[0]);
								if (global::System.Windows.MessageBox.Show("DISCLAIMER: You confirm that the web.config is correct for the selected sites targeted in this deployment", "Mandatory Check", global::System.Windows.MessageBoxButton.YesNo, global::System.Windows.MessageBoxImage.Exclamation, global::System.Windows.MessageBoxResult.Yes) == global::System.Windows.MessageBoxResult.No)
								{
									// The message Cancel is what bw_RunWorkerCompleted matches to
									// show Canceled instead of an error box.
									throw new global::System.Exception("Cancel");
								}
							}
						}
						backgroundWorker.ReportProgress(60);
						worker.SiteCommand(site, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Deploy);
						worker.SiteCommand(site, singleNode ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.DeployRemoteSite, null, secondaryNode);
						if (copyDependencies.Contains("True"))
						{
							backgroundWorker.ReportProgress(75);
							global::System.Threading.Thread.Sleep(1000);
							// Dependency copy failures only warn; the run continues on to restart
							// the site.
							if (!worker.SiteCommand(site, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Dependencies))
							{
								global::System.Windows.MessageBox.Show("Could not copy BLB files. Check source directory and copy files manually", "Skipping Dependency Copy", global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Asterisk);
							}
							if (!worker.SiteCommand(site, singleNode ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.DependenciesRemoteSite, null, secondaryNode))
							{
								global::System.Windows.MessageBox.Show("Could not copy BLB files on secondary Node. Check source directory and copy files manually", "Skipping Dependency Copy", global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Asterisk);
							}
						}
						backgroundWorker.ReportProgress(85);
						global::System.Threading.Thread.Sleep(1000);
						// The maintenance page is stopped before the real site starts again.
						if (!maintPage.Contains("Staging/Internal/No Maintenance Page Needed"))
						{
							worker.SiteCommand(maintPage, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Stop);
							worker.SiteCommand(maintPage, singleNode ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.StopRemoteSite, null, secondaryNode);
							backgroundWorker.ReportProgress(90);
						}
						worker.SiteCommand(site, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Start);
						worker.SiteCommand(site, singleNode ? global::IISAutoDeployment.Worker.AllCommands.IisCommands.None : global::IISAutoDeployment.Worker.AllCommands.IisCommands.StartRemoteSite, null, secondaryNode);
						backgroundWorker.ReportProgress(95);
						// Only sites not marked internal are browsed after the restart.
						if (isInternal.Contains("False"))
						{
							worker.SiteCommand(site, global::IISAutoDeployment.Worker.AllCommands.IisCommands.Browse);
						}
					}
				}
			}
		}

		private void bw_ProgressChanged(object sender, global::System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Values match the ReportProgress calls in bw_DoWork; 90 and 95 have no case, so they
			// move the bar and leave the previous status text.
			switch (e.ProgressPercentage)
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
			this.DeployProgressBar.Value = e.ProgressPercentage;
		}

		private void bw_RunWorkerCompleted(object sender, global::System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// The brush is saved before any red painting, so the next deploy click can restore the
			// normal look.
			this._saveBackground = this.DeployProgressBar.Background;
			if (e.Error != null)
			{
				this.DeployProgressBar.Background = new global::System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Colors.Red);
				// Matched by substring, so any error whose message contains Cancel is shown as
				// Canceled without a message box.
				if (e.Error.Message.Contains("Cancel"))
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
				// Success forces the bar to 100, since the last step reported by bw_DoWork is 95.
				this.DeployProgressBar.Value = 100.0;
				this.DeploymentStatusTextBlock.Text = "Completed";
			}
			this._hasRan = true;
		}
	}
}
