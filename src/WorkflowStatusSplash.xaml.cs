using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;
using CalAppPlatform;

namespace CalUI
{
  /// <summary>
  /// Interaction logic for WorkflowStatusSplash.xaml
  /// </summary>
  public partial class WorkflowStatusSplash : Window, INotifyPropertyChanged, IWorkflowStatusSplash, IDisposable
  {
    /// <summary>
    /// Created by SetWork, which must run before the window loads, because Window_Loaded, OnClosed
    /// and Dispose all use this worker.
    /// </summary>
    BackgroundWorker myBackgroundWork;

    WorkflowStatusSplashArg workEventArg = new WorkflowStatusSplashArg();

    bool? completedSuccessfully = null;

    string _Status = "Loading...";
        
    bool _ClearedPreviousWorkflow;
    public bool ClearedPreviousWorkflow
    {
        get { return _ClearedPreviousWorkflow; }
        set { _ClearedPreviousWorkflow = value; }
    }

    DoWorkEventHandler WorkHandler;
    public WorkflowStatusSplash()
    {
      this.InitializeComponent();

      ShowInTaskbar = true;
      // Owning the main window is what lets WindowStartupLocation="CenterOwner" center the splash
      // over it.
      this.Owner = Application.Current.MainWindow;
      this.DataContext = this;
      this.Title = Localizer.LOC("INIT_LOADING_WORKFLOW");
    }

    /// <summary>
    /// Each call builds a new worker. The handler receives workEventArg as its argument, carrying
    /// arg, this splash and restoreType, so the job can report progress through Status.
    /// </summary>
    public void SetWork(DoWorkEventHandler workHandler, object arg, WorkflowSaveRestoreTypes restoreType)
    {
      myBackgroundWork = new BackgroundWorker();
      myBackgroundWork.DoWork += workHandler;
      myBackgroundWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workCompleted);
      workEventArg.arg = arg;
      workEventArg.sender = this;
      workEventArg.restoreType = restoreType;

      WorkHandler = workHandler;
    }

    void workCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // A non-bool result throws here. A job that raised an exception counts as not completed
      // successfully; Result is not read then, since reading it would rethrow that exception.
      completedSuccessfully = e.Error == null ? (bool?)(e.Result) : false;
      NotifyPropertyChanged("CompletedSuccessfully");
      myBackgroundWork.Dispose();
      // Closing ends the modal ShowDialog call, so callers read CompletedSuccessfully after it
      // returns.
      this.Close(); 
    }

    public string Status
    {
      get { return this._Status; }
      set {
        // Status is set from the worker thread too. Invoke blocks the worker until the text is
        // updated.
        if (this.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
        {
          StatusText.Text = value;
        }
        else
        {
          this.Dispatcher.Invoke(new System.Action(() => StatusText.Text = value));
        }
        _Status = value;


        Util.DoAllDrawEvents(this.Dispatcher);
        
      }
    }

    public bool? CompletedSuccessfully
    {
      get { return this.completedSuccessfully; }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void NotifyPropertyChanged(String info)
    {

      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }

    /// <summary>
    /// The Closed event is raised only when the worker is not busy at the moment of closing.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {   
      //skip the closed handling while busy
      if(!myBackgroundWork.IsBusy)
        base.OnClosed(e);
    }

    private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      int minWorkerThreads, minCompletionPortThreads;
      System.Threading.ThreadPool.GetAvailableThreads(out minWorkerThreads, out minCompletionPortThreads);
      int maxWorkerThreads, maxCompletionPortThreads;
      System.Threading.ThreadPool.GetMaxThreads(out maxWorkerThreads, out maxCompletionPortThreads);
      // Work starts only after the window has loaded, so the splash is on screen before any Status
      // update arrives.
      myBackgroundWork.RunWorkerAsync(workEventArg);
    }

    #region IDispose
    /// <summary>
    /// Hides Window.ShowDialog and converts its bool? result to a Windows Forms DialogResult.
    /// </summary>
    public new System.Windows.Forms.DialogResult ShowDialog()
    {
      return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
    }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// The worker is also disposed in workCompleted, so it can be disposed twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    myBackgroundWork.Dispose();
                }

                disposedValue = true;
            }
        }

        ~WorkflowStatusSplash()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {

            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion
    }
}
