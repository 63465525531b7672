using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using NLog.Targets;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A button that runs its action string (see AppActions) when clicked.
    /// </summary>
    public partial class ActionButtonWindow : ChildWindow
    {
        private readonly ButtonVisualsDescription buttonVisuals;
        private readonly ButtonProperty buttonProp;
        private ToolTipProperty toolTipProp = new ToolTipProperty();

        public ActionButtonWindow() : base(ChildWindowTypes.Button)
        {
            buttonVisuals = new ButtonVisualsDescription(this, WorkflowImageTypes.Button);
            buttonProp = new ButtonProperty(this);
        }

        /// <summary>
        /// The ';'-separated "Agent.Action(args)" commands the button runs.
        /// </summary>
        public string ActionString { get; set; }

        /// <summary>
        /// The button's picture.
        /// </summary>
        public ButtonVisualsDescription ButtonVisuals
        {
            get { return buttonVisuals; }
        }

        /// <summary>
        /// The ID of the button's picture among the workflow's images (none: the default picture).
        /// </summary>
        public string ImageID
        {
            get { return buttonVisuals.ImageID; }
            set { buttonVisuals.ImageID = value; }
        }

        public ToolTipProperty ToolTipProp
        {
            get { return toolTipProp; }
            set { toolTipProp = value ?? new ToolTipProperty(); }
        }

        internal override string ImageInUse
        {
            get { return ImageID; }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new PropertiesControlVM[] { buttonProp, toolTipProp });
        }

        /// <summary>
        /// Runs the button's commands against the data of its layout. In design mode a click
        /// only selects the button, unless Alt is held.
        /// </summary>
        public void ActionButton_Click(bool altHeld)
        {
            if (IsInDesignMode && !altHeld)
            {
                return;
            }
            AppActions.PerformAction(ActionString, WorkflowParent == null ? null : WorkflowParent.MainAppContext, CurrentDataContext);
        }
    }

    /// <summary>
    /// A window of rich text.
    /// </summary>
    public partial class TextWindow : ChildWindow
    {
        private readonly CheckBoxProperty editModeProp = new CheckBoxProperty(CheckBoxTypes.EditMode);

        public TextWindow() : base(ChildWindowTypes.rTextWindow)
        {
        }

        /// <summary>
        /// The text, as RTF.
        /// </summary>
        public byte[] RTF_File { get; set; }

        /// <summary>
        /// Whether the text is being edited.
        /// </summary>
        public CheckBoxProperty EditModeProp
        {
            get { return editModeProp; }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { editModeProp });
        }
    }

    /// <summary>
    /// A window showing its title as a label.
    /// </summary>
    public partial class LabelWindow : ChildWindow
    {
        private TextAlignmentProperty textAlignmentProp = new TextAlignmentProperty();

        public LabelWindow() : base(ChildWindowTypes.Label)
        {
        }

        public TextAlignmentProperty TextAlignmentProp
        {
            get { return textAlignmentProp; }
            set { textAlignmentProp = value ?? new TextAlignmentProperty(); }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { textAlignmentProp });
        }
    }

    /// <summary>
    /// A window showing one of the workflow's images.
    /// </summary>
    public partial class ImageWindow : ChildWindow
    {
        private readonly ButtonVisualsDescription imageVisuals;
        private readonly ImageProperty imageProp;

        public ImageWindow() : base(ChildWindowTypes.Image)
        {
            imageVisuals = new ButtonVisualsDescription(this, null);
            imageProp = new ImageProperty(this);
        }

        /// <summary>
        /// The ID of the shown image among the workflow's images.
        /// </summary>
        public string ImageID
        {
            get { return imageVisuals.ImageID; }
            set { imageVisuals.ImageID = value; }
        }

        /// <summary>
        /// The shown image.
        /// </summary>
        public ButtonVisualsDescription ImageVisuals
        {
            get { return imageVisuals; }
        }

        internal override string ImageInUse
        {
            get { return ImageID; }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { imageProp });
        }
    }

    /// <summary>
    /// A window showing the program's log.
    /// </summary>
    public partial class LoggingWindow : ChildWindow
    {
        public LoggingWindow() : base(ChildWindowTypes.Logging)
        {
        }

        /// <summary>
        /// The log as written so far (the file of the log's "file" target); empty when there is
        /// none.
        /// </summary>
        public string LogText
        {
            get
            {
                var target = LogManager.Configuration == null ? null : LogManager.Configuration.FindTargetByName<FileTarget>("file");
                string path = target == null ? null : target.FileName.Render(new LogEventInfo { TimeStamp = DateTime.Now });
                if (path == null || !File.Exists(path))
                {
                    return string.Empty;
                }
                using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Reads the log again.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged("LogText");
        }
    }
}
