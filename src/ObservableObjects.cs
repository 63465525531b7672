using CalBinding;
using CalMAN_Workflow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace CalUI
{
    /// <summary>
    /// This class provides the basic implementation for CalMAN's host-driven ViewModels.  The Host-Drive
    /// ViewModels are supposed to use a childWindowContext object that is passed into their constructor.
    /// These viewmodels are found in the CalMAN workflow inside the WorkflowSteps
    /// 
    /// This class does not provide any interface to control the import.  Only control the workflow portion of the object.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        protected ChildWindowBaseVM childWindowContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public ViewModelBase(ChildWindowBaseVM appContext)
        {
            if (appContext == null)
                throw (new ArgumentNullException("theChildContext"));

            childWindowContext = appContext;
            ((SimpleDependencyObject)childWindowContext).PropertyChanged += new PropertyChangedEventHandler(childWindowContextPropertyChanged);
        }

        private void childWindowContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Turns the child context's change into this view model's CurrentIOContext
            // notification.
            if (e.PropertyName == "ChildCalContext")
                OnPropertyChange("CurrentIOContext");
        }

        /// <summary>
        /// Most stuff in calmanager - is concerned with CalContext, the workflow based data context
        /// Most calibration, however, is only concerned with the file access.
        /// The CurrentIOContext allows you to access the "file read/write" oriented features of the internal context
        /// without having to query the inner context yourself.
        /// </summary>
        virtual public Cal.CalIO.IContextInfo CurrentIOContext { get { return childWindowContext.ChildCalContext; } }

        protected void OnPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region IDisposable Support
        protected bool disposedValue; // To detect redundant calls

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The unhook runs on both paths. The finalizer path touches another managed object, which
        /// may have been finalized already.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (childWindowContext != null)
                    ((SimpleDependencyObject)childWindowContext).PropertyChanged -= new PropertyChangedEventHandler(childWindowContextPropertyChanged);

                childWindowContext = null;
            }
            disposedValue = true;
        }

        ~ViewModelBase()
        {
            Dispose(false);
        }
        #endregion
    }

    /// <summary>
    /// Designed to replace MeterViewModelBase, SourceViewModelBase, and DisplayViewModelBase.  
    /// These viewmodels declare hardware access to the user and use the host-driven method.
    /// </summary>
    public abstract class HardwareVMBase : ViewModelBase
    {
        /// <summary>
        /// Never read; the port lists come from SerialPorts each time.
        /// </summary>
        private static Dictionary<string, int> StaticCommPortsWithAuto = new Dictionary<string, int>();
        private static Dictionary<string, int> StaticCommPortsNoAuto = new Dictionary<string, int>();

        Cal.CalIO.IHardwareConsumer hardwareTarget;//Target hardware target
        ContextScopes _contextscope;//active state

        public HardwareVMBase(ChildWindowBaseVM childWindowVM) : base(childWindowVM)
        {
            _contextscope = ContextScopes.Global;
            hardwareTarget = childWindowContext.TheAppContext.GlobalHardware;
        }

        public void UpdateComPorts()
        {
            OnPropertyChange("CommPortsWithAuto");
            OnPropertyChange("CommPortsNoAuto");
        }

        /// <summary>
        /// The current hardware 
        /// </summary>
        public Cal.CalIO.IHardwareConsumer HardwareTarget
        {
            get { return hardwareTarget; }
        }

        //For when you need to choose a com port normally, usually in the GlobalSettings Windows
        public Dictionary<string, int> CommPortsWithAuto
        {
            get
            {
                // Built by the configuration manager on every get; UpdateComPorts makes bindings
                // read it again.
                return childWindowContext.TheConfigurationManager.SerialPorts(true);
            }
        }

        //For when you just can't pick autodetecting with the heart or not.
        public Dictionary<string, int> CommPortsNoAuto
        {
            get
            {
                return childWindowContext.TheConfigurationManager.SerialPorts(false);
            }
        }

        virtual public ContextScopes contextscope
        {
            get { return _contextscope; }
            set
            {
                if (_contextscope != value)
                {
                    _contextscope = value;
                    // Global targets the app-wide hardware; any other scope casts the child
                    // context to the hardware consumer, which throws if it is not one.
                    if (value == ContextScopes.Global)
                        HardwareTargetSwitch(hardwareTarget, childWindowContext.TheAppContext.GlobalHardware);
                    else
                        HardwareTargetSwitch(hardwareTarget, (Cal.CalIO.IHardwareConsumer)childWindowContext.ChildCalContext);

                    // The scope is already changed when this throws, so the state stays updated
                    // even though the exception escapes.
                    if (hardwareTarget == null)
                        throw new System.ArgumentNullException("IHardwareConsumer object was null");

                    // The raised name matches the property name, so bindings to contextscope
                    // refresh from it.
                    OnPropertyChange("contextscope");
                }
            }
        }

        virtual public Cal.CalIO.IHardwareConsumer GlobalHardware { get { return childWindowContext.TheAppContext.GlobalHardware; } }

        /// <summary>
        /// Overrides get the old target so they can detach from it before hardwareTarget changes;
        /// they should still assign the new target.
        /// </summary>
        protected virtual void HardwareTargetSwitch(Cal.CalIO.IHardwareConsumer oldHardwareTarget, Cal.CalIO.IHardwareConsumer newHardwareTarget)
        {
            hardwareTarget = newHardwareTarget;
            OnPropertyChange("HardwareTarget");
        }
    }
    
    /// <summary>
    /// This class provides the basic implementation for CalMAN's host-driven ViewModels.  The Host-Drive
    /// ViewModels are supposed to use a childWindowContext object that is passed into their constructor.
    /// These viewmodels are found in the CalMAN workflow inside the WorkflowSteps
    /// 
    /// This class does not provide any interface to control the import.  Only control the workflow portion of the object.
    /// </summary>
    public abstract class UI_ViewModelBase : INotifyPropertyChanged, System.Windows.IWeakEventListener
    {
        public CalAppContext MainAppContext { get; private set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public UI_ViewModelBase(CalAppContext appContext)
        {
            if (appContext == null)
                throw (new System.ArgumentNullException("theChildContext"));
            
            MainAppContext = appContext;
            // Listens through a weak event, so the app context does not keep this view model alive
            // and no unsubscribe is needed.
            PropertyChangedEventManager.AddListener(appContext, this, string.Empty);
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Any other manager or sender throws instead of returning false.
            if (managerType == typeof(PropertyChangedEventManager) && sender == MainAppContext)
            {
                PropertyChangedEventArgs args = e as PropertyChangedEventArgs;
                AppContextPropChanged(args);

                return true;
            }
            else
                throw new Exception("Unhandled weak event in type '" + this.GetType()?.ToString() + "'");
        }

        private void AppContextPropChanged(PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentIOContext")
            {
                OnPropertyChanged("CurrentIOContext");
            }
        }

        /// <summary>
        /// Most stuff in calmanager - is concerned with CalContext, the workflow based data context
        /// Most calibration, however, is only concerned with the file access.
        /// The CurrentIOContext allows you to access the "file read/write" oriented features of the internal context
        /// without having to query the inner context yourself.
        /// </summary>
        virtual public Cal.CalIO.IContextInfo CurrentIOContext { get { return MainAppContext.CurrentIOContext; } }


        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a handler removed in the meantime cannot leave a
            // null delegate to be invoked.
            PropertyChangedEventHandler tempEvent = this.PropertyChanged;
            Action action = delegate
            {
                tempEvent(this, new PropertyChangedEventArgs(propertyName));
            };
            if (tempEvent != null)
                Application.Current.Dispatcher.Invoke(action);
        }
    }

    /// <summary>
    /// Designed to replace MeterViewModelBase, SourceViewModelBase, and DisplayViewModelBase.  
    /// These viewmodels declare hardware access to the user and use the host-driven method.
    /// </summary>
    public abstract class UI_HardwareVMBase : UI_ViewModelBase
    {
        private static Dictionary<string, int> StaticCommPortsWithAuto = new Dictionary<string, int>();
        private static Dictionary<string, int> StaticCommPortsNoAuto = new Dictionary<string, int>();
        protected Cal.CalIO.IHardwareConsumer hardwareTarget;//Target hardware target
        protected ContextScopes _contextscope;//active state

        public UI_HardwareVMBase(CalAppContext appContext) : base(appContext)
        {
            _contextscope = ContextScopes.Global;
            hardwareTarget = appContext.GlobalHardware;
        }

        public void UpdateComPorts()
        {
            OnPropertyChanged("CommPortsWithAuto");
            OnPropertyChanged("CommPortsNoAuto");
        }

        /// <summary>
        /// The current hardware 
        /// </summary>
        public Cal.CalIO.IHardwareConsumer HardwareTarget
        {
            get { return hardwareTarget; }
        }

        //For when you need to choose a com port normally, usually in the GlobalSettings Windows
        public Dictionary<string, int> CommPortsWithAuto
        {
            get
            {
                return MainAppContext.ConfigManager.SerialPorts(true);
            }
        }

        //For when you just can't pick autodetecting with the heart or not.
        public Dictionary<string, int> CommPortsNoAuto
        {
            get
            {
                return MainAppContext.ConfigManager.SerialPorts(false);
            }
        }

        virtual public ContextScopes ContextScope
        {
            get { return _contextscope; }
            set
            {
                if (_contextscope != value)
                {
                    _contextscope = value;
                    if (value == ContextScopes.Global)
                        HardwareTargetSwitch(hardwareTarget, MainAppContext.GlobalHardware);
                    else
                        HardwareTargetSwitch(hardwareTarget, MainAppContext.CurrentIOContext);

                    if (hardwareTarget == null)
                        throw new System.ArgumentNullException("IHardwareConsumer object was null");

                    // The raised name matches the property name, so bindings to ContextScope
                    // refresh from it.
                    OnPropertyChanged("ContextScope");
                }
            }
        }

        virtual public Cal.CalIO.IHardwareConsumer GlobalHardware { get { return MainAppContext.GlobalHardware; } }

        protected virtual void HardwareTargetSwitch(Cal.CalIO.IHardwareConsumer oldHardwareTarget, Cal.CalIO.IHardwareConsumer newHardwareTarget)
        {
            hardwareTarget = newHardwareTarget;
            OnPropertyChanged("HardwareTarget");
        }
    }

    /// <summary>
    /// Designed to replace MeterViewModelBase, SourceViewModelBase, and DisplayViewModelBase.  
    /// These viewmodels declare hardware access to the user and use the host-driven method.
    /// </summary>
    /// Important!!! This object is given inside the WPF/MVVM window as the context object, as the entire Applicaiton Context.
    public class AppContextAsHardwareConsumer : Cal.CalIO.IHardwareConsumer, INotifyPropertyChanged
    {
        CalAppContext appContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public AppContextAsHardwareConsumer(CalAppContext appContext)
        {
            this.appContext = appContext;
            // Listens to both the context manager and the app context, which live as long as this
            // object (the app context's GlobalHardware); each sender is handled by its own method below.
            appContext.TheContextManager.PropertyChanged += (sender, e) => TheContextManager_PropertyChanged(e);
            appContext.PropertyChanged += (sender, e) => AppContextPropChanged(e);
        }

        private void AppContextPropChanged(PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentWorkflow")
            {
                // Options reads from the current workflow, so replacing the workflow changes what
                // it returns.
                OnProptertyChanged("Options");
            }
        }

        //The reason you need to re-expose the properties at all is because you're not using the PropertyChanged in the cal manager context here.
        private void TheContextManager_PropertyChanged(PropertyChangedEventArgs e)
        {
            // Only names this class re-exposes are forwarded; other changes are dropped.
            switch (e.PropertyName)
            {
                case "HardwareInIO":
                case "MeterResponse":
                case "SourceResponse":
                case "DisplayResponse":
                    OnProptertyChanged(e.PropertyName);
                    break;
            }
        }

        public Cal.CalIO.MeterHardwareResponse MeterResponse
        {
            get
            {
                return appContext.TheContextManager.MeterResponse;
            }
            set
            {
                appContext.TheContextManager.MeterResponse = value;
            }
        }
        public Cal.CalIO.SourceHardwareResponse SourceResponse
        {
            get
            {
                return appContext.TheContextManager.SourceResponse;
            }
            set
            {
                appContext.TheContextManager.SourceResponse = value;
            }
        }
        public Cal.CalIO.DisplayHardwareResponse DisplayResponse
        {
            get
            {
                return appContext.TheContextManager.DisplayResponse;
            }
            set
            {
                appContext.TheContextManager.DisplayResponse = value;
            }
        }
        /// <summary>
        /// Throws if no workflow is current.
        /// </summary>
        public Cal.CalIO.IOptions Options { get { return appContext.CurrentWorkflow.ColorspaceOptions; } }

        public bool HardwareInIO { get { return appContext.TheContextManager.HardwareInIO; } }

        private void OnProptertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
