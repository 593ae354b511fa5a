// Stand-in for System.AutoUpdate, an update library that no registry serves. Checking for updates
// is real: each source's plain-text list of versions is read over HTTP. Applying an update would
// outgrow its callers, so Update only reports the statuses of an update and installs nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.AutoUpdate.Core;
using System.AutoUpdate.Sources;

namespace System.AutoUpdate.Core
{
    public enum UpdateStatus
    {
        Idle,
        Checking,
        Downloading,
        Extracting,
        ReadyToApply,
        Applying
    }

    public class UpdateInfo
    {
        public List<Version> AvailableVersions { get; } = new List<Version>();
    }

    public class OperationEventArgs : EventArgs
    {
        public UpdateInfo UpdateInfo { get; set; }
        public Exception Exception { get; set; }
        public int Progress { get; set; }
    }

    public class StatusEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }
}

namespace System.AutoUpdate.Library
{
    public enum UpdateDialogStatus
    {
        OutOfDate,
        UpToDate,
        Checking,
        UpdatesAvailable,
        Downloading,
        Extracting,
        ReadyToApply,
        Error
    }
}

namespace System.AutoUpdate.Sources
{
    /// <summary>
    /// A web address that answers with one version number a line.
    /// </summary>
    public class TextWebSource
    {
        private readonly string url;
        private readonly string method;

        /// <param name="name">The name of the list, which only labels the source.</param>
        public TextWebSource(string url, string name, string method)
        {
            this.url = url;
            this.method = method.ToUpperInvariant();
        }

        public IEnumerable<Version> GetVersions()
        {
            var request = WebRequest.Create(url);
            request.Method = method;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => Version.Parse(line.Trim())).ToList();
            }
        }
    }
}

namespace System.AutoUpdate.Managers
{
    public class SourceManager
    {
        public static SourceManager Instance { get; } = new SourceManager();

        public List<TextWebSource> Sources { get; } = new List<TextWebSource>();
    }

    public class UpdateManager
    {
        private SynchronizationContext context;

        public static UpdateManager Instance { get; } = new UpdateManager();

        public event EventHandler<OperationEventArgs> ApplyCompleted;
        public event EventHandler<OperationEventArgs> DownloadProgress;
        public event EventHandler<StatusEventArgs> StatusChanged;
        public event EventHandler<OperationEventArgs> UpdateCheckFinished;

        public UpdateStatus Status { get; private set; }

        /// <summary>
        /// Removes what an earlier update left behind; this stand-in never leaves anything.
        /// </summary>
        public void Clean()
        {
        }

        /// <summary>
        /// Reads every source in the background, then reports the versions newer than the running
        /// program, or the failure in Exception, on the thread that asked.
        /// </summary>
        public void CheckForUpdates()
        {
            SetStatus(UpdateStatus.Checking);
            context = SynchronizationContext.Current ?? new SynchronizationContext();
            var running = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            Task.Run(() =>
            {
                var args = new OperationEventArgs { UpdateInfo = new UpdateInfo() };
                try
                {
                    var versions = SourceManager.Instance.Sources.SelectMany(source => source.GetVersions());
                    args.UpdateInfo.AvailableVersions.AddRange(versions.Where(version => version > running).Distinct().OrderBy(version => version));
                }
                catch (Exception ex)
                {
                    args.Exception = ex;
                }
                context.Post(state =>
                {
                    SetStatus(UpdateStatus.Idle);
                    UpdateCheckFinished?.Invoke(this, args);
                }, null);
            });
        }

        /// <summary>
        /// Reports a download, its extraction and readiness, without downloading or installing
        /// anything.
        /// </summary>
        public void Update(UpdateInfo updateInfo)
        {
            context = SynchronizationContext.Current ?? new SynchronizationContext();
            Task.Run(() =>
            {
                context.Post(state => SetStatus(UpdateStatus.Downloading), null);
                for (var progress = 0; progress <= 100; progress += 10)
                {
                    var args = new OperationEventArgs { UpdateInfo = updateInfo, Progress = progress };
                    context.Post(state => DownloadProgress?.Invoke(this, args), null);
                    Thread.Sleep(50);
                }
                context.Post(state =>
                {
                    SetStatus(UpdateStatus.Extracting);
                    SetStatus(UpdateStatus.ReadyToApply);
                    ApplyCompleted?.Invoke(this, new OperationEventArgs { UpdateInfo = updateInfo });
                }, null);
            });
        }

        private void SetStatus(UpdateStatus status)
        {
            Status = status;
            StatusChanged?.Invoke(this, new StatusEventArgs());
        }
    }
}
