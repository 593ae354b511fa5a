// Stand-in for PowerPoint's interop library and Office's core types. PowerPoint is a host program
// and is not rebuilt: this is an open, visible PowerPoint with one presentation of ten slides,
// kept in memory, whose slideshow the program can start, move through and end.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    public class Application
    {
        public Application()
        {
            Presentations = new Presentations();
            SlideShowWindows = new SlideShowWindows();
            // ActivePresentation always exists here with ten slides, whereas PowerPoint throws
            // when no presentation is open.
            ActivePresentation = new Presentation(this, 10);
            Presentations.Count = 1;
        }

        public MsoTriState Active { get; private set; }
        public Presentation ActivePresentation { get; }
        public Presentations Presentations { get; }
        public SlideShowWindows SlideShowWindows { get; }
        /// <summary>
        /// The version is fixed, whereas PowerPoint reports the version that is installed.
        /// </summary>
        public string Version { get; } = "15.0";
        public MsoTriState Visible { get; } = MsoTriState.msoTrue;

        public void Activate()
        {
            Active = MsoTriState.msoTrue;
        }
    }

    public class Presentations
    {
        public int Count { get; internal set; }
    }

    public class SlideShowWindows
    {
        public int Count { get; internal set; }
    }

    public class Presentation
    {
        internal Presentation(Application application, int slideCount)
        {
            SlideShowWindow = new SlideShowWindow { View = new SlideShowView(application, slideCount) };
            SlideShowSettings = new SlideShowSettings(SlideShowWindow.View);
        }

        public SlideShowSettings SlideShowSettings { get; }
        public SlideShowWindow SlideShowWindow { get; }
    }

    public class SlideShowSettings
    {
        private readonly SlideShowView view;

        internal SlideShowSettings(SlideShowView view)
        {
            this.view = view;
        }

        public void Run()
        {
            view.Start();
        }
    }

    public class SlideShowWindow
    {
        public SlideShowView View { get; internal set; }
    }

    public class SlideShowView
    {
        private readonly Application application;
        private readonly int slideCount;

        internal SlideShowView(Application application, int slideCount)
        {
            this.application = application;
            this.slideCount = slideCount;
        }

        public int CurrentShowPosition { get; private set; }

        public void Exit()
        {
            application.SlideShowWindows.Count = 0;
        }

        /// <summary>
        /// Moving past the last slide ends the show.
        /// </summary>
        public void Next()
        {
            if (++CurrentShowPosition > slideCount)
            {
                Exit();
            }
        }

        public void Previous()
        {
            if (CurrentShowPosition > 1)
            {
                CurrentShowPosition--;
            }
        }

        internal void Start()
        {
            CurrentShowPosition = 1;
            application.SlideShowWindows.Count = 1;
        }
    }
}
