/*
 * Manages plan image files through a page backed by PlansManagerViewModel. The constructor
 * subscribes to PlanRequest messages on the MVVM Light messenger. The handler runs Add, Download
 * or Change, and each of these opens a file dialog and passes the chosen paths to the view model
 * or copies the plan's local file. Create and delete shortcuts (Alt+L and Alt+D) go to the view
 * model through ICreate and IDelete. Dispose unregisters from the messenger so a discarded page no
 * longer receives plan requests.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AppLib;
using AppLib.ModalDialogs;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using ServerViewLib.Utils;
using ServerViewModelLib;
using SharedStrings;

namespace ServerViewLib
{
    public partial class PlansManagerView : Page, IDisposable, ICreate, IDelete
    {
        PlansManagerViewModel pmvm;        
        
        /// <summary>
        /// Pairs of label and pattern, shared by the add and change dialogs. Only PNG, JPG and BMP
        /// filters are offered.
        /// </summary>
        string dlgFilter = "PNG (.png)|*.png|JPG (.jpg)|*.jpg|BMP (.bmp)|*.bmp";
        
        public PlansManagerView()
        {
            InitializeComponent();
            DataContext = pmvm = new PlansManagerViewModel();
            // The registration is tied to this instance and is removed in Dispose.
            Messenger.Default.Register<PlanRequest>(this, PlanRequest);
        }

        private void PlanRequest(PlanRequest req)
        {
            // Request values other than Add, Download and Change are ignored.
            if(req.Request == PlanRequestEnum.Add)
            {
                this.AddPlan();
            }
            else if(req.Request == PlanRequestEnum.Download)
            {
                this.DownloadPlan();
            }
            else if(req.Request == PlanRequestEnum.Change)
            {
                this.ChangePlan();
            }            
        }

        private void AddPlan()
        {
            PlansManagerViewModel vm = DataContext as PlansManagerViewModel;

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = dlgFilter;
            
            if (dialog.ShowDialog() == true)
            {
                // The limit applies to the name without its extension. For example, "floor.png"
                // gives "floor", 5 characters, which passes. A 51-character name shows the error
                // window and adds nothing.
                if(Path.GetFileNameWithoutExtension(dialog.SafeFileName).Length > 50)
                {
                    ErrorWindow errorWindow = new ErrorWindow();
                    errorWindow.ShowDialog(Application.Current.MainWindow, SharedStrings.Resources.Server_PlansManagerView_FileNameLengthHeader, SharedStrings.Resources.Server_PlansManagerView_FileNameLengthMessage, SharedStrings.Resources.Server_PlansManagerView_FileNameLengthSolution);
                                                                            
                    return;
                }

                // The full path is used to read the file, and SafeFileName passes the bare file
                // name.
                vm.AddPlan(dialog.FileName, dialog.SafeFileName);
            }
        }

        private void DownloadPlan()
        {
            Plan plan = (this.DataContext as PlansManagerViewModel).SelectedPlan;

            // Without a selected plan nothing happens.
            if(plan != null)
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.FileName = plan.Name;
                dialog.ValidateNames = true;
                dialog.OverwritePrompt = true;

                // The extension is the text after the last dot, in lower case. For example,
                // "Plan.A.PNG" gives "png", so the filter becomes "PNG (.png)|*.png". A name with
                // no dot uses the whole name as its extension.
                string ext = plan.FileName.Split('.').LastOrDefault().ToLower();
                dialog.Filter = string.Format("{0} (.{1})|*.{2}", ext.ToUpper(), ext, ext);

                if (dialog.ShowDialog() == true)
                {
                    // Overwrite is allowed because OverwritePrompt has already asked the user
                    // about an existing target.
                    File.Copy(plan.LocalPath, dialog.FileName, true);
                }
            }            
        }
       
        private void ChangePlan()
        {
            PlansManagerViewModel vm = DataContext as PlansManagerViewModel;

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = dlgFilter;

            if (dialog.ShowDialog() == true)
            {
                // Unlike AddPlan, this path applies no 50-character name check.
                vm.ChangePlan(dialog.FileName, dialog.SafeFileName);
            }            
        }

        public void Dispose()
        {
            // Unregistering happens first so that no plan request reaches the page while its view
            // model is being disposed.
            Messenger.Default.Unregister<PlanRequest>(this, PlanRequest);
            if(pmvm != null)
            {
                pmvm.Dispose();
            }            
        }

        public bool CanExecuteCreate()
        {
            // Create and Delete delegate straight to the view model, which decides their
            // availability and performs the action.
            return pmvm.CanAddPlan();
        }

        public void ExecuteCreate()
        {
            pmvm.AddPlan();
        }

        public string CreateDisplayString
        {
            get { return "ALT+L"; }
        }

        public Key CreateKey
        {
            get { return Key.L; }
        }

        public ModifierKeys CreateModifierKeys
        {
            get { return ModifierKeys.Alt; }
        }

        public bool CanExecuteDelete()
        {
            return pmvm.IsPlanSelected();
        }

        public void ExecuteDelete()
        {
            pmvm.Delete();
        }

        public string DeleteDisplayString
        {
            get { return "ALT+D"; }
        }

        public Key DeleteKey
        {
            get { return Key.D; }
        }

        public ModifierKeys DeleteModifierKeys
        {
            get { return ModifierKeys.Alt; }
        }
    }
}
