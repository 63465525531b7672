using Cal.CalIO;

namespace CalMAN_Workflow
{
    public abstract partial class CalAppContext
    {
        private ContextManager contextManager;
        private CalContext globalContext;
        private CalContext currentIOContext;

        /// <summary>
        /// The connected meters, sources and displays.
        /// </summary>
        public ContextManager TheContextManager
        {
            get { return contextManager ?? (contextManager = new ContextManager { ProfilesDirPath = ConfigManager.UsersFileInfo.ProfilesDirPath }); }
        }

        /// <summary>
        /// The application-wide hardware: the context manager's current meter, source and
        /// display. The program sets it once, to the one object every caller shares.
        /// </summary>
        public IHardwareConsumer GlobalHardware { get; protected set; }

        private CalContext GlobalContext
        {
            get
            {
                // The global context measures with the current workflow's options.
                if (globalContext == null || globalContext.Options != ContextOptions)
                {
                    globalContext = NewIOContext();
                }
                return globalContext;
            }
        }

        /// <summary>
        /// The IO context measurements run in: the one the workflow set, else the global one.
        /// </summary>
        public CalContext CurrentIOContext
        {
            get { return currentIOContext ?? GlobalContext; }
            set
            {
                if (currentIOContext != value)
                {
                    currentIOContext = value;
                    OnPropertyChanged("CurrentIOContext");
                }
            }
        }

        /// <summary>
        /// A new IO context on the application's hardware.
        /// </summary>
        public CalContext NewIOContext()
        {
            return TheContextManager.GetNewContext(ContextOptions);
        }

        /// <summary>
        /// The options new IO contexts are created with: the current workflow's.
        /// </summary>
        private IOptions ContextOptions
        {
            get { return CurrentWorkflow == null ? null : CurrentWorkflow.ColorspaceOptions; }
        }
    }
}
