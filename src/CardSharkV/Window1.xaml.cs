/*
 * Drives the main window of a picture-copying tool. The user picks a source folder, a scan runs on
 * a background worker through PictureGrouper, and a second worker groups the scanned pictures by a
 * gap in minutes; the groups can then be renamed and copied to a target folder. The two
 * BackgroundWorker fields are reused, so each operation attaches its DoWork, progress and
 * completion handlers just before it starts and detaches them in its completion handler. A
 * finished scan starts grouping, and every edit of the gap box that parses as an integer regroups.
 * Copying is enabled only while Vfndpoz.Vrfgntfx returns true for license.xml in the AppDataInfo
 * folder. When the wizard is shown, a TransitionManager drives the step buttons and the exit and
 * previous controls.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Threading;
using Rtwsprnk;
using Localization;

namespace CardSharkV
{
    public partial class Window1 : Window
    {
        /// <summary>
        /// Holds the scanned pictures and their groups, and is replaced by each scan and by Init. A
        /// handler attached as this.pictureGrouper.SomeMethod can only be detached the same way
        /// while the same instance is still held.
        /// </summary>
        private PictureGrouper pictureGrouper;
        /// <summary>
        /// Non-null only when the wizard is shown, that is when SuppressWizard was false at load.
        /// Several handlers branch on it to choose between the wizard controls and the plain
        /// buttons.
        /// </summary>
        private TransitionManager transitionManager;
        /// <summary>
        /// Shared by scanning and copying. The IsBusy checks in buttonScan_Click and
        /// buttonCopy_Click keep either operation from starting while the other is running.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Used only for grouping, so a regroup does not compete with the scan and copy worker.
        /// </summary>
        private BackgroundWorker backgroundWorkerGroupPictures;

        public Window1()
        {

            // Progress reporting is switched on for both workers because each operation hooks
            // ProgressChanged to move operationProgress.
            this.backgroundWorker = new BackgroundWorker();
            this.backgroundWorker.WorkerReportsProgress = true;

            this.backgroundWorkerGroupPictures = new BackgroundWorker();
            this.backgroundWorkerGroupPictures.WorkerReportsProgress = true;

            InitializeComponent();

            this.buttonScan.Click += new RoutedEventHandler(buttonScan_Click);
            this.buttonCopy.Click += new RoutedEventHandler(buttonCopy_Click);
            this.buttonRenameGroup.Click += new RoutedEventHandler(buttonRenameGroup_Click);
            this.listViewGroups.SelectionChanged += new SelectionChangedEventHandler(listViewGroups_SelectionChanged);

            // The Preview (tunneling) drag events run before the TextBox's own drag handling.
            // Setting Handled in them keeps a folder drop from being inserted as text.
            this.textBoxSourceFolder.PreviewDragOver += new DragEventHandler(textBox_DragOver);
            this.textBoxSourceFolder.PreviewDrop += new DragEventHandler(textBox_Drop);
            this.textBoxTargetFolder.PreviewDragOver += new DragEventHandler(textBox_DragOver);
            this.textBoxTargetFolder.PreviewDrop += new DragEventHandler(textBox_Drop);

            this.borderLicenseDrop.PreviewDragOver += new DragEventHandler(borderLicenseDrop_PreviewDragOver);
            this.borderLicenseDrop.PreviewDrop += new DragEventHandler(borderLicenseDrop_PreviewDrop);
            this.buttonPurchaseLicense.Click += new RoutedEventHandler(buttonPurchaseLicense_Click);

            // The slider handler only relabels the hours. Regrouping comes from the gap text box's
            // TextChanged.
            this.sliderGroupGap.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderGroupGap_ValueChanged);
            this.textBoxGroupGap.TextChanged += new TextChangedEventHandler(textBoxGroupGap_TextChanged);

            this.buttonBrowseSourceFolder.Click += new RoutedEventHandler(buttonBrowseFolder_Click);
            this.buttonBrowseTargetFolder.Click += new RoutedEventHandler(buttonBrowseFolder_Click);

            this.buttonNext.Click += new RoutedEventHandler(buttonNext_Click);
            this.buttonPrevious.Click += new RoutedEventHandler(buttonPrevious_Click);
            this.buttonExit.Click += new RoutedEventHandler(buttonExit_Click);
            this.checkBoxSuppressWizard.Checked += new RoutedEventHandler(checkBoxSuppressWizard_Checked);
            this.checkBoxSuppressWizard.Unchecked += new RoutedEventHandler(checkBoxSuppressWizard_Unchecked);

            // Loaded sets up the mode, the saved values and the copy permission once the window
            // exists. Closing can cancel a close.
            this.Loaded += new RoutedEventHandler(Window1_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(Window1_Closing);

        }

        /// <summary>
        /// Regroups on every edit that parses as an integer. Text that fails to parse, such as an
        /// empty box while typing, is ignored and the current groups stay. For example, typing 45
        /// regroups once after 4 and again after 45.
        /// </summary>
        void textBoxGroupGap_TextChanged(object sender, TextChangedEventArgs e)
        {
            int gap = 1;
            bool success = Int32.TryParse(this.textBoxGroupGap.Text, out gap);
            if (success)
            {
                MakeGroups(gap);
            }
            
        }

        /// <summary>
        /// Saves at once so that the next start, where Window1_Loaded reads this setting, shows or
        /// skips the wizard.
        /// </summary>
        void checkBoxSuppressWizard_Unchecked(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.SuppressWizard = false;
            Properties.Settings.Default.Save();
        }

        void checkBoxSuppressWizard_Checked(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.SuppressWizard = true;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Ends the whole application rather than closing only this window.
        /// </summary>
        void buttonExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Refuses to close while buttonExit is disabled. In plain mode buttonCopy_Click disables
        /// it for the length of a copy and OnCopyCompleted enables it again. Only in wizard mode,
        /// and only when the close goes ahead, the target folder is opened if the box is checked
        /// and the folder exists.
        /// </summary>
        void Window1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.transitionManager != null)
            {
                if (!this.buttonExit.IsEnabled)
                {
                    e.Cancel = true;
                    return;
                }

                if ((Boolean)this.checkBoxOpenTargetOnExit.IsChecked && Directory.Exists(this.textBoxTargetFolder.Text))
                {
                    // Process.Start with a directory path lets the shell open that folder.
                    Process.Start(this.textBoxTargetFolder.Text);
                }
            }
            else
            {
                if (!this.buttonExit.IsEnabled)
                {
                    e.Cancel = true;
                }

            }
        }

        /// <summary>
        /// The step buttons are hidden at load when the wizard is suppressed, so transitionManager
        /// is set whenever Previous or Next can be clicked.
        /// </summary>
        void buttonPrevious_Click(object sender, RoutedEventArgs e)
        {
            this.transitionManager.PreviousStep();
        }

        void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            this.transitionManager.NextStep();
        }

        /// <summary>
        /// Shared by both browse buttons. The source button fills textBoxSourceFolder and any other
        /// Button fills the target box. The dialog opens at the folder already in the box, and the
        /// box changes only when the user confirms with OK.
        /// </summary>
        void buttonBrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            TextBox textBox;
            Button button = sender as Button;
            if (button != null)
            {
                if (button == this.buttonBrowseSourceFolder)
                {
                    textBox = textBoxSourceFolder;
                }
                else
                {
                    textBox = textBoxTargetFolder;
                }

                System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                dlg.SelectedPath = textBox.Text;
                System.Windows.Forms.DialogResult result = dlg.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    textBox.Text = dlg.SelectedPath;
                }
            }


        }

        /// <summary>
        /// Opens the default mail client with a prefilled request whose body carries this
        /// computer's name.
        /// </summary>
        void buttonPurchaseLicense_Click(object sender, RoutedEventArgs e)
        {
            string machineName = Environment.MachineName;
            Process.Start("mailto:licensing@vendor.example?subject=CardSharkV license request&body=My machine name is: " + machineName);
        }

        /// <summary>
        /// Marks the drag as accepted only when GetDroppedFolder finds exactly one existing
        /// directory; otherwise the event is left unhandled.
        /// </summary>
        void borderLicenseDrop_PreviewDragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true) && this.GetDroppedFolder(e) != null)
            {
                e.Effects = DragDropEffects.All;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Copies the given file into the AppDataInfo folder under the fixed name license.xml,
        /// which every Vrfgntfx call in this window reads. The old copy is deleted first because
        /// File.Copy without overwrite throws when the target exists. The path is built by plain
        /// concatenation, so AppDataPath has to end with a separator.
        /// </summary>
        private void CopyLicenseFile(String fileName)
        {
            String targetPath = AppDataInfo.AppDataPath;

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            if (File.Exists(targetPath + "license.xml"))
            {
                File.Delete(targetPath + "license.xml");
            }

            File.Copy(fileName, targetPath + "license.xml");
        }

        /// <summary>
        /// A single existing file dropped here is copied in as license.xml and then passed to
        /// Vfndpoz.Vrfgntfx. A true result hides the purchase button and the drop area and enables
        /// Copy. A false result shows both and disables Copy. Scan is enabled either way, and any
        /// other drop is marked handled and ignored.
        /// </summary>
        void borderLicenseDrop_PreviewDrop(object sender, System.Windows.DragEventArgs e)
        {
            e.Handled = true;

            String licenseFileName = this.GetDroppedFile(e);
            if (licenseFileName == null)
            {
                return;
            }

            this.CopyLicenseFile(licenseFileName);

            Vfndpoz verifier = new Vfndpoz();
            if (verifier.Vrfgntfx(AppDataInfo.AppDataPath + "license.xml"))
            {
                this.buttonPurchaseLicense.Visibility = Visibility.Collapsed;
                this.borderLicenseDrop.Visibility = Visibility.Collapsed;

                // turn on other options
                this.buttonCopy.IsEnabled = true;
            }
            else
            {
                this.buttonPurchaseLicense.Visibility = Visibility.Visible;
                this.borderLicenseDrop.Visibility = Visibility.Visible;

                // we can't copy when there's no license!
                this.buttonCopy.IsEnabled = false;
            }

            // no matter what, we can scan
            this.buttonScan.IsEnabled = true;
        }


        /// <summary>
        /// Converts the slider's minutes to hours rounded to two decimals and fills the plural or
        /// singular format string from the application resources. For example, 90 gives 1.5 with
        /// the plural format, while 45 gives 0.75 and 60 gives 1.0, both with the singular format,
        /// since only values above 1.0 count as plural.
        /// </summary>
        void sliderGroupGap_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            double hours = this.sliderGroupGap.Value / 60.0;
            hours = Math.Round(hours, 2);
            
            string pluralHours;
            if (hours > 1.0)
            {
                pluralHours = Application.Current.Resources["strHoursFill"] as string;
                this.labelHoursNumber.Content = String.Format(pluralHours, hours);
            }
            else
            {
                String singularHours = Application.Current.Resources["strHourFill"] as string;
                this.labelHoursNumber.Content = String.Format(singularHours, hours);
            }

        }


        /// <summary>
        /// Puts the single dropped folder into whichever text box received the drop. Handled is set
        /// before the check, so any other drop is swallowed without changing the text.
        /// </summary>
        void textBox_Drop(object sender, System.Windows.DragEventArgs e)
        {
            e.Handled = true;

            string sourceDir = this.GetDroppedFolder(e);
            if (sourceDir == null)
            {
                return;
            }

            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.Text = sourceDir;
            }

        }

        /// <summary>
        /// Same acceptance rule as the license area: exactly one existing directory.
        /// </summary>
        void textBox_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true) && this.GetDroppedFolder(e) != null)
            {
                e.Effects = DragDropEffects.All;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns the path only when exactly one item is dropped and it is an existing directory.
        /// Several items, a single file or a drop that holds no file list all give null.
        /// </summary>
        private string GetDroppedFolder(DragEventArgs args)
        {
            string[] dragData;
            if (args.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                dragData = args.Data.GetData(DataFormats.FileDrop, true) as string[];
                if (dragData.Length == 1)
                {
                    if (System.IO.Directory.Exists(dragData[0]))
                    {
                        return dragData[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same single-item rule as GetDroppedFolder, but File.Exists rejects directories, so a
        /// dropped folder gives null.
        /// </summary>
        private string GetDroppedFile(DragEventArgs args)
        {
            string[] dragData;
            if (args.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                dragData = args.Data.GetData(DataFormats.FileDrop, true) as string[];
                if (dragData.Length == 1)
                {
                    if (System.IO.File.Exists(dragData[0]))
                    {
                        return dragData[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates the AppDataInfo folder, then picks the mode from the saved SuppressWizard
        /// setting. With the wizard, a TransitionManager is built and the height is set to 600;
        /// without it, the step buttons are hidden. Init then restores the saved values, and the
        /// same license.xml check as in the license drop decides whether Copy is enabled.
        /// </summary>
        void Window1_Loaded(object sender, RoutedEventArgs e)
        {
            String targetPath = AppDataInfo.AppDataPath;

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            if (!Properties.Settings.Default.SuppressWizard)
            {
                this.transitionManager = new TransitionManager(this);
                this.checkBoxSuppressWizard.IsChecked = false;
                this.Height = 600;
            }
            else
            {
                this.buttonNext.Visibility = Visibility.Hidden;
                this.buttonPrevious.Visibility = Visibility.Hidden;
                this.checkBoxSuppressWizard.IsChecked = true;
            }

            Init();

            Vfndpoz verifier = new Vfndpoz();
            if (verifier.Vrfgntfx(AppDataInfo.AppDataPath + "license.xml"))
            {
                this.buttonPurchaseLicense.Visibility = Visibility.Collapsed;
                this.borderLicenseDrop.Visibility = Visibility.Collapsed;

                // turn on other options
                this.buttonCopy.IsEnabled = true;
            }
            else
            {
                this.buttonPurchaseLicense.Visibility = Visibility.Visible;
                this.borderLicenseDrop.Visibility = Visibility.Visible;

                // we can't copy when there's no license!
                this.buttonCopy.IsEnabled = false;
            }

            // no matter what, we can scan
            this.buttonScan.IsEnabled = true;

            // Return is kept out of the name box so that currentGroupName_KeyUp can use it to
            // commit a rename.
            this.currentGroupName.AcceptsReturn = false;
            this.currentGroupName.KeyUp += new KeyEventHandler(currentGroupName_KeyUp);
        }

        /// <summary>
        /// Asks pictureGrouper to rename only when a group was selected (the old name is not null)
        /// and the name differs. string.Equals is ordinal and case-sensitive, so a change of letter
        /// case alone still renames.
        /// </summary>
        private void RenameGroup(string oldGroupName, string newGroupName)
        {
            if (oldGroupName != null && !oldGroupName.Equals(newGroupName))
            {
                this.pictureGrouper.RenameGroup(oldGroupName, newGroupName);
            }
        }

        /// <summary>
        /// Return commits the typed text as the selected group's new name. Up and Down move the
        /// list selection within its bounds, and that move raises SelectionChanged, which saves the
        /// typed text under the group being left.
        /// </summary>
        void currentGroupName_KeyUp(object sender, KeyEventArgs e)
        {
            String oldGroupName;
            if (e.Key == Key.Return)
            {
                String newGroupName = this.currentGroupName.Text;
                oldGroupName = (String)this.listViewGroups.SelectedValue;
                this.RenameGroup(oldGroupName, newGroupName);
            }

            if (e.Key == Key.Up && this.listViewGroups.SelectedIndex > 0)
            {
                this.listViewGroups.SelectedIndex -= 1;
            }

            if (e.Key == Key.Down && this.listViewGroups.SelectedIndex < this.listViewGroups.Items.Count - 1)
            {
                this.listViewGroups.SelectedIndex += 1;
            }
        }



        /// <summary>
        /// The list items are group name strings, since SelectedValue is cast to String. Selecting
        /// newGroupName afterwards keeps the renamed group selected.
        /// </summary>
        void buttonRenameGroup_Click(object sender, RoutedEventArgs e)
        {
            String newGroupName = this.currentGroupName.Text;
            String oldGroupName = (String)this.listViewGroups.SelectedValue;
            this.RenameGroup(oldGroupName, newGroupName);
            this.listViewGroups.SelectedItem = newGroupName;



        }

        /// <summary>
        /// Switching from one group to another first saves the text in the name box as the name of
        /// the group being left, so edits are kept without pressing Return. It then filters the
        /// pictures to the selected group, shows that group's name and output path, scrolls to the
        /// first picture and selects the name text for retyping.
        /// </summary>
        void listViewGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String newGroupName;
            String oldGroupName;
            // Only a one-for-one switch commits a name. The first selection after grouping, where
            // nothing is removed, and a cleared list do not.
            if (e.AddedItems.Count == 1 && e.RemovedItems.Count == 1)
            {
                newGroupName = this.currentGroupName.Text;
                oldGroupName = (String)e.RemovedItems[0];
                this.RenameGroup(oldGroupName, newGroupName);
            }

           

            // GetDefaultView returns the one shared view of GroupsAndFiles, so its Filter applies
            // to every control bound to that default view.
            ICollectionView myView = System.Windows.Data.CollectionViewSource.GetDefaultView(this.pictureGrouper.GroupsAndFiles);
            myView.Filter = FilterGroup;
            this.listViewPictures.ItemsSource = myView;


              // The box now holds the new group's name, which the next switch will commit back for
              // that group.
              this.currentGroupName.Text = (String)this.listViewGroups.SelectedValue;

              this.currentGroupOutputPath.Text = this.pictureGrouper.GetFullGroupNameForDisplay(currentGroupName.Text);

            


            if (this.listViewPictures.Items.Count > 0)
            {
                this.listViewPictures.ScrollIntoView(this.listViewPictures.Items[0]);
            }
            this.currentGroupName.Focus();
            this.currentGroupName.SelectAll();
        }

        // Thanks http://www.codeproject.com/KB/wpf/FilterInWPF.aspx
        public bool FilterGroup(object item) 
        {
            // Keeps only GroupAndFile items whose GroupName equals the selected value. Any other
            // item type is dropped, and so is every item when nothing is selected, because
            // Equals(null) is false.
            GroupAndFile gaf = item as GroupAndFile;
            if (gaf == null)
            {
                return false;
            }
            else if (!gaf.GroupName.Equals(listViewGroups.SelectedValue))
            {
              return false;
            }
            else
            {
                return true;
            }
        } 



        /// <summary>
        /// Does nothing while the shared worker is busy. Otherwise it clears the group list and
        /// creates a new PictureGrouper, even if the folder does not exist. Only for an existing
        /// folder does it save LastSourceFolder and run GetPicturesAsync on the worker with the
        /// folder path as argument.
        /// </summary>
        public void buttonScan_Click(object sender, RoutedEventArgs e)
        {
            if (this.backgroundWorker.IsBusy)
            {
                return;
            }
            this.listViewGroups.ItemsSource = null;
            this.pictureGrouper = new PictureGrouper();
            String sourceDir = this.textBoxSourceFolder.Text;
            if (Directory.Exists(sourceDir))
            {
                Properties.Settings.Default.LastSourceFolder = this.textBoxSourceFolder.Text;
                this.buttonScan.IsEnabled = false;

                this.operationProgress.Visibility = Visibility.Visible;
                // These handlers belong to this run only. ScanCompleted removes them so that a
                // later copy on the same worker does not also run the scan handlers.
                this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ScanCompleted);
                this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(ScanProgress);

                this.backgroundWorker.DoWork += new DoWorkEventHandler(this.pictureGrouper.GetPicturesAsync);
                this.backgroundWorker.RunWorkerAsync(sourceDir);

            }
        }

        /// <summary>
        /// Resets the progress bar, detaches the scan handlers and enables Scan again before
        /// looking at the result, so an error still leaves the window ready for another scan. On
        /// success it starts grouping with the current gap.
        /// </summary>
        private void ScanCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.operationProgress.Value = 0;
            this.operationProgress.Visibility = Visibility.Hidden;

            this.backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(ScanCompleted);
            this.backgroundWorker.ProgressChanged -= new ProgressChangedEventHandler(ScanProgress);
            // Removing by this.pictureGrouper.GetPicturesAsync matches the attached handler only
            // while pictureGrouper is still the instance created in buttonScan_Click.
            this.backgroundWorker.DoWork -= new DoWorkEventHandler(this.pictureGrouper.GetPicturesAsync);
            this.buttonScan.IsEnabled = true;
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
                return;
            }
            this.CreateInitialGroups();
        }

        private void ScanProgress(object sender, ProgressChangedEventArgs e)
        {
            this.operationProgress.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs pictureGrouper.CreateGroupsAsync on the grouping worker with the gap in minutes as
        /// argument; the results arrive in OnGroupCompleted. A PictureGrouper is created first if
        /// there is none.
        /// </summary>
        private void MakeGroups(int groupGapTime)
        {
            this.operationProgress.Visibility = Visibility.Visible;

            if (this.pictureGrouper == null)
            {
                this.pictureGrouper = new PictureGrouper();
            }
            this.backgroundWorkerGroupPictures.ProgressChanged +=new ProgressChangedEventHandler(this.OnGroupProgress);
            this.backgroundWorkerGroupPictures.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnGroupCompleted);
            this.backgroundWorkerGroupPictures.DoWork += new DoWorkEventHandler(this.pictureGrouper.CreateGroupsAsync);


            // While a grouping is running, no new run starts and this request is not carried out.
            if (!this.backgroundWorkerGroupPictures.IsBusy)
            {
                this.backgroundWorkerGroupPictures.RunWorkerAsync(groupGapTime);
            }
        }

        /// <summary>
        /// On success it binds the group list to pictureGrouper.Groups and selects the first group,
        /// which raises SelectionChanged and fills the picture list. On error only the message is
        /// shown. The handlers are detached either way, ready for the next MakeGroups call.
        /// </summary>
        private void OnGroupCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.operationProgress.Value = 0;
            this.operationProgress.Visibility = Visibility.Hidden;
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            else
            {
                this.listViewGroups.ItemsSource = this.pictureGrouper.Groups;
                this.listViewGroups.SelectedIndex = 0;
            }

            this.backgroundWorkerGroupPictures.ProgressChanged -= new ProgressChangedEventHandler(this.OnGroupProgress);
            this.backgroundWorkerGroupPictures.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnGroupCompleted);
            this.backgroundWorkerGroupPictures.DoWork -= new DoWorkEventHandler(this.pictureGrouper.CreateGroupsAsync);

            
        }

        public void OnGroupProgress(object sender, ProgressChangedEventArgs e)
        {
            this.operationProgress.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs after a scan. When the gap box holds an integer, that gap is stored as LastGroupGap
        /// and used for grouping; otherwise nothing is grouped.
        /// </summary>
        private void CreateInitialGroups()
        {
            int gapTimeMinutes;
            if (this.pictureGrouper != null && int.TryParse(this.textBoxGroupGap.Text, out gapTimeMinutes))
            {
                Properties.Settings.Default.LastGroupGap = gapTimeMinutes;

                this.MakeGroups(gapTimeMinutes);
            }
        }

        /// <summary>
        /// Starts a copy only when the target folder exists, the shared worker is idle and Vrfgntfx
        /// again returns true for license.xml. While the copy runs, Copy is disabled and
        /// relabelled. In wizard mode, exit and previous are switched off through the
        /// TransitionManager; otherwise Scan and Exit are disabled, which also makes
        /// Window1_Closing refuse to close. CopyFilesAsync runs with the target path as argument.
        /// </summary>
        public void buttonCopy_Click(object sender, RoutedEventArgs e)
        {
            string targetDir = this.textBoxTargetFolder.Text;
            if (Directory.Exists(targetDir) && !this.backgroundWorker.IsBusy)
            {
                Vfndpoz verifier = new Vfndpoz();
                if (verifier.Vrfgntfx(AppDataInfo.AppDataPath + "license.xml"))
                {
                    Properties.Settings.Default.LastTargetFolder = this.textBoxTargetFolder.Text;
                    this.buttonCopy.IsEnabled = false;
                    this.buttonCopy.Content = Application.Current.Resources["strCopying"] as string;


                    if (this.transitionManager != null)
                    {
                        this.transitionManager.DisableExit();
                        this.transitionManager.DisablePrevious();
                        this.textBoxCopyInProgress.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.buttonScan.IsEnabled = false;
                        this.buttonExit.IsEnabled = false;
                    }


                    this.operationProgress.Visibility = Visibility.Visible;
                    this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(OnCopyProgress);
                    this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnCopyCompleted);
                    this.backgroundWorker.DoWork += new DoWorkEventHandler(this.pictureGrouper.CopyFilesAsync);

                    this.backgroundWorker.RunWorkerAsync(textBoxTargetFolder.Text);
                }
            }
        }

        /// <summary>
        /// Detaches the copy handlers, hides the progress bar and restores the controls. Wizard
        /// mode enables exit and previous again. Plain mode enables Exit again, and enables Copy
        /// only if license.xml passes Vrfgntfx again.
        /// </summary>
        private void OnCopyCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.backgroundWorker.ProgressChanged -= new ProgressChangedEventHandler(OnCopyProgress);
            this.backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnCopyCompleted);
            this.backgroundWorker.DoWork -= new DoWorkEventHandler(this.pictureGrouper.CopyFilesAsync);

            this.operationProgress.Visibility = Visibility.Hidden;
            this.operationProgress.Value = 0;

            if (this.transitionManager != null)
            {
                this.transitionManager.EnableExit();
                this.transitionManager.EnablePrevious();
                this.textBoxCopyInProgress.Visibility = Visibility.Hidden;
            }
            else
            {
                Vfndpoz verifier = new Vfndpoz();
                if (verifier.Vrfgntfx(AppDataInfo.AppDataPath + "license.xml"))
                {
                    this.buttonCopy.IsEnabled = true;
                }
                this.buttonExit.IsEnabled = true;
            }
            this.buttonCopy.Content = Application.Current.Resources["strCopy"] as string;

            // Source files are deleted only when the copy ended without error and the delete box
            // is checked.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            else if ((Boolean)this.checkBoxDeleteSourceFiles.IsChecked)
            {
                this.pictureGrouper.DeleteFiles(null);
            }
        }

        private void OnCopyProgress(object sender, ProgressChangedEventArgs e)
        {
            this.operationProgress.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Replaces pictureGrouper and restores the last target folder, source folder and gap from
        /// the saved settings. When reading a setting throws, it falls back to a resource string.
        /// </summary>
        private void Init()
        {
            this.pictureGrouper = new PictureGrouper();

            try
            {
                this.textBoxTargetFolder.Text = Properties.Settings.Default.LastTargetFolder;
            }
            catch
            {
                this.textBoxTargetFolder.Text = Application.Current.Resources["strYouCanDragAFolderIntoThisBox"] as string;
            }

            try
            {
                this.textBoxSourceFolder.Text = Properties.Settings.Default.LastSourceFolder;
            }
            catch
            {
                this.textBoxSourceFolder.Text = Application.Current.Resources["strYouCanDragAFolderIntoThisBox"] as string;
            }

            try
            {
                // Setting this text raises TextChanged, which starts a grouping whenever the text
                // parses as an integer.
                this.textBoxGroupGap.Text = Properties.Settings.Default.LastGroupGap.ToString();
            }
            catch
            {
                this.textBoxGroupGap.Text = Application.Current.Resources["str40"] as string;
            }
        }

        /// <summary>
        /// Saves all settings, including LastSourceFolder, LastTargetFolder and LastGroupGap, on
        /// every close attempt. This happens before base.OnClosing raises Closing, so the save runs
        /// even when Window1_Closing cancels the close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            Properties.Settings.Default.Save();
            base.OnClosing(e);
        }


       
   }
}
