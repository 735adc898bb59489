/*
 * Drives a five-step wizard over the panels of a Window1 by toggling their visibility, placing
 * them in rows of the window's mainGrid and resizing those rows. The current step is the only
 * state: NextStep and PreviousStep switch on it, swap the panels and then move it one step forward
 * or back. Moving forward into the Group and Finish steps also calls the window's scan and copy
 * click handlers, so those actions run as part of navigation, and moving back never undoes them.
 * The Enable and Disable methods let the window lock the Previous and Exit buttons from outside.
 */
using System.Windows;
using System.Windows.Controls;

namespace CardSharkV
{
    class TransitionManager
    {
        /// <summary>
        /// Steps run in declaration order; NextStep stops at Finish and PreviousStep stops at Init.
        /// </summary>
        public enum Step { Init, Scan, Group, Copy, Finish };
        Step currentStep;

        Window1 attachedWindow;

        public Window1 AttachedWindow
        {
            get { return attachedWindow; }
            set { attachedWindow = value; }
        }

        /// <summary>
        /// Leaves the step at Init with no window attached; AttachedWindow must be set before any
        /// step or button method is called, and the panel setup done by the other constructor is
        /// skipped.
        /// </summary>
        public TransitionManager()
        {

        }
        /// <summary>
        /// Collapses every content panel first so only the welcome panel shows, and disables
        /// Previous because Init has no earlier step.
        /// </summary>
        public TransitionManager(Window1 window)
        {
            currentStep = Step.Init;
            this.attachedWindow = window;

            this.attachedWindow.SourceFolderScanPanel.Visibility = Visibility.Collapsed;
            this.attachedWindow.GroupingControlsPanel.Visibility = Visibility.Collapsed;
            this.attachedWindow.GroupsAndPicturesPanel.Visibility = Visibility.Collapsed;
            this.attachedWindow.GroupsRenamePanel.Visibility = Visibility.Collapsed;
            this.attachedWindow.TargetCopyPanel.Visibility = Visibility.Collapsed;
            this.attachedWindow.FinishTextPanel.Visibility = Visibility.Collapsed;
            this.attachedWindow.StepButtonsPanel.Visibility = Visibility.Visible;

            ShowWelcomePanel();
            this.attachedWindow.buttonPrevious.IsEnabled = false;
        }

        /// <summary>
        /// Each case hides the current panels before showing the next ones, since panels that share
        /// a grid row would otherwise overlap.
        /// </summary>
        public void NextStep()
        {
            switch (currentStep)
            {
                case Step.Init:
                    HideWelcomePanel();
                    ShowScanPanel();
                    // The scan button is hidden because the scan is started by the Next press that
                    // leaves this step.
                    attachedWindow.buttonScan.Visibility = Visibility.Collapsed;
                    attachedWindow.buttonPrevious.IsEnabled = true;
                    currentStep = Step.Scan;
                    break;
                case Step.Scan:
                    HideScanPanel();
                    // The group panel is shown before the scan handler runs with a null sender and
                    // null arguments, so the handler must not rely on either.
                    ShowGroupPanel();
                    attachedWindow.buttonScan_Click(null, null);
                    attachedWindow.buttonPrevious.IsEnabled = true;
                    currentStep = Step.Group;
                    break;
                case Step.Group:
                    HideGroupPanel();
                    ShowCopyPanel();
                    // Copy is likewise started by navigation, so its own button is hidden.
                    attachedWindow.buttonCopy.Visibility = Visibility.Collapsed;
                    currentStep = Step.Copy;
                    break;
                case Step.Copy:
                    HideCopyPanel();
                    ShowFinishPanel();
                    // Runs the copy handler with null arguments on entering Finish, then disables
                    // Next because Finish has no further step.
                    attachedWindow.buttonCopy_Click(null, null);
                    attachedWindow.buttonNext.IsEnabled = false;
                    currentStep = Step.Finish;
                    break;
                case Step.Finish:
                default:
                    break;
            }
        }

        /// <summary>
        /// Only swaps panels and buttons; scan results and files copied during earlier forward
        /// moves stay as they are.
        /// </summary>
        public void PreviousStep()
        {
            switch (currentStep)
            {
                case Step.Init:
                    break;
                case Step.Scan:
                    HideScanPanel();
                    ShowWelcomePanel();
                    attachedWindow.buttonPrevious.IsEnabled = false;
                    currentStep = Step.Init;
                    break;
                case Step.Group:
                    HideGroupPanel();
                    ShowScanPanel();
                    currentStep = Step.Scan;
                    break;
                case Step.Copy:
                    HideCopyPanel();
                    ShowGroupPanel();
                    currentStep = Step.Group;
                    break;
                case Step.Finish:
                    HideFinishPanel();
                    ShowCopyPanel();
                    // Next was disabled on entering Finish, so it is enabled again here; pressing
                    // it once more runs the copy handler again.
                    attachedWindow.buttonNext.IsEnabled = true;
                    currentStep = Step.Copy;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Row 0 takes all the remaining height and rows 1 and 2 size to their content, the layout
        /// shared by every step that shows a single panel.
        /// </summary>
        void ShowWelcomePanel()
        {
            attachedWindow.mainGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            attachedWindow.mainGrid.RowDefinitions[1].Height = GridLength.Auto;
            attachedWindow.mainGrid.RowDefinitions[2].Height = GridLength.Auto;

            this.attachedWindow.WelcomeTextPanel.Visibility = Visibility.Visible;

        }

        void HideWelcomePanel()
        {
            this.attachedWindow.WelcomeTextPanel.Visibility = Visibility.Collapsed;
        }

        void ShowScanPanel()
        {
            // Panels are placed in their row each time because the group step puts its own panels
            // in rows 0 to 2.
            Grid.SetRow(this.attachedWindow.SourceFolderScanPanel, 0);

            this.attachedWindow.mainGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            this.attachedWindow.mainGrid.RowDefinitions[1].Height = GridLength.Auto;
            this.attachedWindow.mainGrid.RowDefinitions[2].Height = GridLength.Auto;

            this.attachedWindow.SourceFolderScanPanel.Visibility = Visibility.Visible;
        }
        void HideScanPanel()
        {
            this.attachedWindow.SourceFolderScanPanel.Visibility = Visibility.Collapsed;
        }

        void ShowGroupPanel()
        {
            // The group step stacks three panels: the controls on top, the picture list in the
            // stretching middle row and the rename controls at the bottom.
            Grid.SetRow(this.attachedWindow.GroupingControlsPanel, 0);
            Grid.SetRow(this.attachedWindow.GroupsAndPicturesPanel, 1);
            Grid.SetRow(this.attachedWindow.GroupsRenamePanel, 2);

            this.attachedWindow.mainGrid.RowDefinitions[0].Height = GridLength.Auto;
            this.attachedWindow.mainGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
            this.attachedWindow.mainGrid.RowDefinitions[2].Height = GridLength.Auto;

            this.attachedWindow.GroupingControlsPanel.Visibility = Visibility.Visible;
            this.attachedWindow.GroupsAndPicturesPanel.Visibility = Visibility.Visible;
            this.attachedWindow.GroupsRenamePanel.Visibility = Visibility.Visible;
        }

        void HideGroupPanel()
        {
            // Resets all rows to Auto so the next step's Show method starts from a neutral layout.
            this.attachedWindow.mainGrid.RowDefinitions[0].Height = GridLength.Auto;
            this.attachedWindow.mainGrid.RowDefinitions[1].Height = GridLength.Auto;
            this.attachedWindow.mainGrid.RowDefinitions[2].Height = GridLength.Auto;

            this.attachedWindow.GroupingControlsPanel.Visibility = Visibility.Collapsed;
            this.attachedWindow.GroupsAndPicturesPanel.Visibility = Visibility.Collapsed;
            this.attachedWindow.GroupsRenamePanel.Visibility = Visibility.Collapsed;
        }

        void ShowCopyPanel()
        {
            Grid.SetRow(this.attachedWindow.TargetCopyPanel, 0);

            this.attachedWindow.mainGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            this.attachedWindow.mainGrid.RowDefinitions[1].Height = GridLength.Auto;
            this.attachedWindow.mainGrid.RowDefinitions[2].Height = GridLength.Auto;

            this.attachedWindow.TargetCopyPanel.Visibility = Visibility.Visible;
        }
        void HideCopyPanel()
        {
            this.attachedWindow.TargetCopyPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The finish panel is given no row here, so it stays in the row the window itself assigns.
        /// </summary>
        void ShowFinishPanel()
        {
            this.attachedWindow.mainGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            this.attachedWindow.mainGrid.RowDefinitions[1].Height = GridLength.Auto;
            this.attachedWindow.mainGrid.RowDefinitions[2].Height = GridLength.Auto;
            this.attachedWindow.FinishTextPanel.Visibility = Visibility.Visible;
        }
        void HideFinishPanel()
        {
            this.attachedWindow.FinishTextPanel.Visibility = Visibility.Collapsed;
        }

        public void DisablePrevious()
        {
            attachedWindow.buttonPrevious.IsEnabled = false;
        }

        public void DisableExit()
        {
            attachedWindow.buttonExit.IsEnabled = false;
        }

        public void EnablePrevious()
        {
            attachedWindow.buttonPrevious.IsEnabled = true;
        }
        public void EnableExit()
        {
            attachedWindow.buttonExit.IsEnabled = true;
        }

    }
}
