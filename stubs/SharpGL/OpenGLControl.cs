// Stand-in for the OpenGL renderer: a WPF control that raises the OpenGL events but draws nothing.
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using SharpGL.SceneGraph;

namespace SharpGL.SceneGraph
{
    /// <summary>
    /// Handles an event of an <see cref="SharpGL.WPF.OpenGLControl"/>.
    /// </summary>
    public delegate void OpenGLEventHandler(object sender, OpenGLEventArgs args);

    /// <summary>
    /// Carries the OpenGL object of the control that raised the event.
    /// </summary>
    public class OpenGLEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenGLEventArgs"/> class.
        /// </summary>
        public OpenGLEventArgs(OpenGL gl)
        {
            OpenGL = gl;
        }

        /// <summary>
        /// Gets the OpenGL object to draw with.
        /// </summary>
        public OpenGL OpenGL { get; }
    }
}

namespace SharpGL.WPF
{
    /// <summary>
    /// An OpenGL drawing surface. This stand-in shows nothing: it raises OpenGLInitialized once and
    /// Resized when it first gets a size, Resized on each size change, and OpenGLDraw ten times a
    /// second while loaded, each with an OpenGL object whose calls do nothing.
    /// </summary>
    public class OpenGLControl : UserControl
    {
        private readonly DispatcherTimer frameTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private bool initialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenGLControl"/> class.
        /// </summary>
        public OpenGLControl()
        {
            frameTimer.Tick += (s, e) => Raise(OpenGLDraw);
            Loaded += (s, e) => frameTimer.Start();
            Unloaded += (s, e) => frameTimer.Stop();
            SizeChanged += (s, e) =>
            {
                if (!initialized)
                {
                    initialized = true;
                    Raise(OpenGLInitialized);
                }

                Raise(Resized);
            };
        }

        /// <summary>
        /// Occurs once, before the first Resized.
        /// </summary>
        public event OpenGLEventHandler OpenGLInitialized;

        /// <summary>
        /// Occurs for each frame.
        /// </summary>
        public event OpenGLEventHandler OpenGLDraw;

        /// <summary>
        /// Occurs when the size changes.
        /// </summary>
        public event OpenGLEventHandler Resized;

        /// <summary>
        /// Gets the OpenGL object of the control.
        /// </summary>
        public OpenGL OpenGL { get; } = new OpenGL();

        /// <summary>
        /// Gets or sets whether the frame rate is drawn; this stand-in draws nothing.
        /// </summary>
        public bool DrawFPS { get; set; }

        private void Raise(OpenGLEventHandler handler)
        {
            handler?.Invoke(this, new OpenGLEventArgs(OpenGL));
        }
    }
}
