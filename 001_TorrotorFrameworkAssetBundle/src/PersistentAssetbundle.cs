/*
 * Keeps a per-platform copy of asset bundles under Application.persistentDataPath and syncs it
 * with a remote server through Unity coroutines. Public methods build request objects, start their
 * coroutine through the shared runner delegate and return them at once. Callers poll Complete or
 * yield the request, because each request's MoveNext returns true until Complete is set. All
 * downloads go through DownloadProcess, which sends one UnityWebRequest per file, retries failures
 * and writes the bytes to disk. GetMissingFiles and the unused-file cleanup compare the disk
 * against a loaded manifest, optionally checking stored hashes.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

namespace Torrotor.Framework.AssetBundle
{
    public sealed class PersistentAssetbundle
    {
        private readonly string persistentPathFullName;

        /// <summary>
        /// Static, so every instance and every nested request class shares it. Each constructor
        /// call overwrites it, so the most recently constructed instance's runner starts all later
        /// coroutines.
        /// </summary>
        private static Func<IEnumerator, Coroutine> StartCoroutine;

        /// <summary>
        /// Shared the same way as StartCoroutine: the last constructor call decides the logger and
        /// level for everything below.
        /// </summary>
        private static Logger log;

        /// <summary>
        /// Builds both directories once. PersistentUrl is the shared AssetBundles folder and
        /// PersistentPath is its per-platform child. CreateSubdirectory creates the child if needed
        /// and reuses it otherwise.
        /// </summary>
        public PersistentAssetbundle(CoroutineRunner coroutineRunner, IServerUrl baseUrl, ILogger logger, Logger.LogLevel logLevel)
        {

            log = new Logger(logger, logLevel);
            
            // Wraps the runner so static code and nested classes can start coroutines without
            // holding a runner reference.
            StartCoroutine = (a) => coroutineRunner.Invoke(a);

            RuntimePlatform runtimePlatform = Application.platform;
            string platformName = PlatformNameUtil.GetPlatformForAssetBundles(runtimePlatform);

            SourceUrl = baseUrl.Combine(platformName);
            PersistentUrl = new DirectoryInfo(Path.Combine(Application.persistentDataPath, "AssetBundles"));
            PersistentPath = PersistentUrl.CreateSubdirectory(platformName);

            // Cached once and reused as the root for every file path built below.
            persistentPathFullName = PersistentPath.FullName;

            // The message is passed as a lambda, so the string is only formatted if the logger
            // evaluates it.
            log.Trace(new Log(() => string.Format("Platform: {0}", platformName)));
            log.Trace(new Log(() => string.Format("SourceUrl: {0}", SourceUrl)));
            log.Trace(new Log(() => string.Format("PersistentPath: {0}", PersistentPath)));
            
        }

        private DirectoryInfo PersistentPath
        {
            get;
            set;
        }

        public DirectoryInfo PersistentUrl
        {
            get;
            private set;
        }

        private IServerUrl SourceUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Returns before any work is done. The sync runs as a coroutine, and the caller checks
        /// Complete, Success and Error on the returned request.
        /// </summary>
        public ISyncLocalFilesRequest SyncLocalFiles(IAssetBundleVersion version, int maxRetryAttempt, bool checkFileIntegrity ,Predicate<string> fileFilterPredicate = null)
        {
            log.Info(new Log(() => string.Format(
                "SyncLocalFiles -- version:{0}, maxRetry:{1}",
                version.VersionName, maxRetryAttempt
                )));

            SyncLocalFilesRequest syncLocalFilesRequest = new SyncLocalFilesRequest(PersistentPath, fileFilterPredicate, version.VersionName, SourceUrl, checkFileIntegrity);

            StartCoroutine(syncLocalFilesRequest.Sync(maxRetryAttempt));

            return syncLocalFilesRequest;
        }

        /// <summary>
        /// Downloads the file named after the version into the platform folder, replacing any
        /// existing copy. Failure shows up as a non-empty Error, not as an exception.
        /// </summary>
        public IFetchFileRequest FetchManifest(int maxRetryAttempt , IAssetBundleVersion version)
        {
            log.Info(new Log(() => string.Format(
                "FetchManifest -- maxRetry:{0}",
                maxRetryAttempt
                )));

            FetchFileRequest fetchFileRequest = new FetchFileRequest(persistentPathFullName, SourceUrl);

            StartCoroutine(fetchFileRequest.Fetch(maxRetryAttempt, version.VersionName));

            return fetchFileRequest;
        }

        /// <summary>
        /// "versioning.ab" is a fixed name. HasVersioningInfo checks for it, and both cleanup paths
        /// always keep it.
        /// </summary>
        public IFetchFileRequest FetchVersioningInfo(int maxRetryAttempt)
        {
            log.Info(new Log(() => string.Format(
                "FetchVersioningInfo -- maxRetry:{0}",
                maxRetryAttempt
                )));

            FetchFileRequest fetchFileRequest = new FetchFileRequest(persistentPathFullName, SourceUrl);

            StartCoroutine(fetchFileRequest.Fetch(maxRetryAttempt, "versioning.ab"));

            return fetchFileRequest;
        }

        /// <summary>
        /// The file is named "&lt;version&gt;_checksum", the same name GetChecksums reads and the
        /// integrity checker is built from.
        /// </summary>
        public IFetchFileRequest FetchChecksumInfo(int maxRetryAttempt,IAssetBundleVersion version)
        {
            log.Info(new Log(() => string.Format(
                "FetchVersioningInfo -- maxRetry:{0}",
                maxRetryAttempt
                )));
           
            FetchFileRequest fetchFileRequest = new FetchFileRequest(persistentPathFullName, SourceUrl);

            StartCoroutine(fetchFileRequest.Fetch(maxRetryAttempt, version.VersionName + "_checksum"));

            return fetchFileRequest;
        }
        /// <summary>
        /// When forced, the request first re-downloads the version manifest. Otherwise it relies on
        /// the local manifest and gets no source URL, so its missing-file entries carry a null
        /// Source.
        /// </summary>
        public IHasVersionRequest HasVersion(IAssetBundleVersion version, bool forceVersionManifestDownload, int maxRetryAttempt, bool checkFileIntegrity ,Predicate<string> fileFilterPredicate = null)
        {
            log.Info(new Log(() => string.Format(
                "HasVersion -- version:{0}, forceVersionManifestDownload:{1}, maxRetryAttempt:{2}",
                version.VersionName, forceVersionManifestDownload, maxRetryAttempt
                )));

            HasVersionRequest hasVersionRequest;

            if (forceVersionManifestDownload)
                hasVersionRequest = new HasVersionRequest(PersistentPath, fileFilterPredicate, version.VersionName, SourceUrl, maxRetryAttempt , checkFileIntegrity);
            else
                hasVersionRequest = new HasVersionRequest(PersistentPath, fileFilterPredicate, version.VersionName, checkFileIntegrity);

            StartCoroutine(hasVersionRequest.Process());

            return hasVersionRequest;
        }

        /// <summary>
        /// Checks the disk only and does no download, so it can be called synchronously.
        /// </summary>
        public bool HasVersioningInfo()
        {
            log.Info(new Log(() => "HasVersioningInfo -- "));

            FileInfo versioningFile = new FileInfo(Path.Combine(persistentPathFullName, "versioning.ab"));

            return versioningFile.Exists;
        }

        /// <summary>
        /// Synchronous read of the local checksum file. OpenText throws if the file is missing, and
        /// ToDictionary throws ArgumentException if a file name appears twice.
        /// </summary>
        public Dictionary<string,string> GetChecksums(IAssetBundleVersion version)
        {
            FileInfo checksumFile = new FileInfo(Path.Combine(persistentPathFullName, version.VersionName + "_checksum"));
            using (StreamReader sr = checksumFile.OpenText()) {

                FileIntegrityDB db = JsonUtility.FromJson<FileIntegrityDB>(sr.ReadToEnd());
                return db.Database.ToDictionary(a => a.FileName, a => a.Hash);
            }
        }

        /// <summary>
        /// Loads the manifest from the server URL, not the local copy. It checks existence only,
        /// with no integrity check, and hands the list to the callback, which may receive an empty
        /// list.
        /// </summary>
        public IEnumerator GetMissingFiles(IAssetBundleVersion version, Predicate<string> fileFilterPredicate, Action<List<DownloadFileMetadata>> callback)
        {

            ManifestInstance manifestInstance = new ManifestInstance(SourceUrl.Combine(version.VersionName).Url);

            // Yielding the Coroutine suspends this method until Load has finished, so the bundle
            // list can be read afterwards.
            yield return StartCoroutine(manifestInstance.Load());

            List<DownloadFileMetadata> missingFiles = GetMissingFiles(manifestInstance, SourceUrl, persistentPathFullName, fileFilterPredicate, false, null);

            // Unloaded only after GetMissingFiles has read the bundle names.
            manifestInstance.Unload();

            callback(missingFiles);
        }

        /// <summary>
        /// Deletes every file under the platform folder, subfolders included, whose relative path
        /// is neither a manifest bundle nor one of the three bookkeeping files.
        /// </summary>
        public IEnumerator ClearUnusedFiles(IAssetBundleVersion version)
        {
            ManifestInstance manifestInstance = new ManifestInstance(SourceUrl.Combine(version.VersionName).Url);
            yield return StartCoroutine(manifestInstance.Load());

            List<string> filesToKeep = new List<string>(manifestInstance.GetAllAssetBundles());

            filesToKeep.Add(version.VersionName);
            filesToKeep.Add("versioning.ab");
            filesToKeep.Add(version.VersionName + "_checksum");
            // Normalises to forward slashes with a trailing slash so full paths can be turned into
            // manifest-style names. For example, root "/d/AssetBundles/P" becomes
            // "/d/AssetBundles/P/", and file "/d/AssetBundles/P/ui/menu" maps to "ui/menu".
            string pathFullName = persistentPathFullName.Replace("\\", "/")+"/";

            // ToDictionary throws ArgumentException if a name occurs twice, for example if the
            // manifest lists a bundle with the same name as the version file.
            Dictionary<string, bool> requiredAssetbundleNames = filesToKeep.ToDictionary(a => a, a => true);

            // GetFiles returns an array before any deletion, so deleting inside the loop does not
            // disturb the enumeration.
            IEnumerable<FileInfo> unusedFiles = PersistentPath.GetFiles("*.*", SearchOption.AllDirectories)
                .Where(a => !requiredAssetbundleNames.ContainsKey(a.FullName.Replace("\\", "/").Replace(pathFullName, string.Empty)));

            foreach (FileInfo unusedFile in unusedFiles)
            {
                unusedFile.Delete();
            }

            manifestInstance.Unload();
        }

        /// <summary>
        /// Shared by all missing-file paths. integrityChecker may be null, because it is touched
        /// only when checkIntegrity is true. A null sourceUrl yields entries without a Source.
        /// </summary>
        private static List<DownloadFileMetadata> GetMissingFiles(ManifestInstance manifestInstance, IServerUrl sourceUrl, string persistentPath, Predicate<string> fileFilterPredicate, bool checkIntegrity, FileIntegrityChecker integrityChecker)
        {
            log.Info(new Log(() => "GetMissingFiles -- "));
            List<DownloadFileMetadata> missingFiles = new List<DownloadFileMetadata>();

            foreach (string assetBundleName in manifestInstance.GetAllAssetBundles())
            {
                // A null predicate keeps every bundle. A bundle the predicate rejects is neither
                // checked nor listed.
                if (fileFilterPredicate != null && !fileFilterPredicate(assetBundleName))
                    continue;

                FileInfo fileInfo = new FileInfo(Path.Combine(persistentPath, assetBundleName));

                if (fileInfo.Exists)
                {
                    if (!checkIntegrity)
                        continue;

                    if (integrityChecker.Check(fileInfo, assetBundleName))
                        continue;

                    // The corrupt copy is removed so that, if the re-download fails, a later
                    // existence-only check cannot count it as present.
                    fileInfo.Delete();
                }
                    // Reached both for absent files and for files that failed the integrity check.
                    missingFiles.Add(new DownloadFileMetadata(sourceUrl != null ? sourceUrl.Combine(assetBundleName) : null, fileInfo , assetBundleName));
            }

            // The per-file lines are logged from inside the message factory, so they appear only
            // if the logger evaluates that factory.
            log.Trace(new Log(() =>
            {
                foreach (DownloadFileMetadata file in missingFiles)
                {
                    log.Trace(new Log(() => file.Source != null ? file.Source.Url : file.Destination.FullName));
                }
                return string.Format("GetMissingFiles -- Count: {0}", missingFiles.Count);
            }));


            return missingFiles;
        }





        /// <summary>
        /// Describes one download: where it comes from, where it is written, and which manifest
        /// name it belongs to. The integrity check uses that name.
        /// </summary>
        public sealed class DownloadFileMetadata
        {
            /// <summary>
            /// Leaves the bundle name empty. Used for single bookkeeping downloads, which never go
            /// through the integrity check.
            /// </summary>
            public DownloadFileMetadata(IServerUrl source, FileInfo destination)
: this(source, destination, string.Empty)
            {
            }

            public DownloadFileMetadata(IServerUrl source, FileInfo destination, string assetBundleName)
            {
                this.Source = source;
                this.Destination = destination;
                this.AssetBundleName = assetBundleName;
            }

            public FileInfo Destination
            {
                get;
                private set;
            }

            public IServerUrl Source
            {
                get;
                private set;
            }
            public string AssetBundleName
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Single-file download that a coroutine can yield on. It stays incomplete until Fetch
        /// reaches its end, and it reports failure through the error array.
        /// </summary>
        private sealed class FetchFileRequest : IFetchFileRequest, IEnumerator, IDownloadReport
        {
            private readonly string persistentPathFullName;
            private readonly IServerUrl sourceUrl;
            private string[] error;

            public FetchFileRequest(string persistentPathFullName, IServerUrl sourceUrl)
            {
                this.persistentPathFullName = persistentPathFullName;
                this.sourceUrl = sourceUrl;
                error = new string[0];
            }

            /// <summary>
            /// Overwrites any existing local file of that name once the download succeeds.
            /// </summary>
            public IEnumerator Fetch(int maxRetryAttempt,string fileName)
            {

                FileInfo versioningFile = new FileInfo(Path.Combine(persistentPathFullName, fileName));

                DownloadProcess downloadProcess = new DownloadProcess(new DownloadFileMetadata[] {
                    new DownloadFileMetadata(sourceUrl.Combine(fileName), versioningFile)
                }, maxRetryAttempt);

                // Unity steps the nested enumerator every frame until its MoveNext returns false,
                // meaning every file has succeeded or run out of retries.
                yield return downloadProcess;

                // The report is read before Dispose. Dispose clears the status list and the
                // process delegate but leaves the report field in place.
                IDownloadReport downloadReport = downloadProcess.DownloadReport;

                downloadProcess.Dispose();

                if (!downloadReport.Success)
                {
                    error = downloadReport.Error;
                }

                // Set on both success and failure, so waiting callers always resume. Success tells
                // the two apart.
                Complete = true;
            }

            /// <summary>
            /// Lets the request act as a yield instruction: a coroutine that yields it keeps
            /// waiting one frame at a time until Complete is true.
            /// </summary>
            public bool MoveNext()
            {
                return !Complete;
            }

            public void Reset()
            {
            }

            public object Current
            {
                get { return null; }
            }

            public bool Complete
            {
                get;
                private set;
            }

            public string[] Error
            {
                get
                {
                    return error;
                }
            }
            /// <summary>
            /// Success means the error array is empty, and it stays empty unless the download
            /// report failed.
            /// </summary>
            public bool Success
            {
                get
                {
                    return error.Length == 0;
                }
            }
        }

        /// <summary>
        /// Decides whether every manifest bundle that passes the filter is present locally, and
        /// optionally intact. The answer is exposed as HasVersion once Complete.
        /// </summary>
        private class HasVersionRequest : IHasVersionRequest, IEnumerator, IDownloadReport
        {
            private DirectoryInfo PersistentPath;
            private string versionName;
            private string persistentPathFullName;
            private Predicate<string> fileFilterPredicate;
            private IServerUrl sourceUrl;
            private readonly int maxRetryAttempt;
            private readonly bool checkFileIntegrity;
            private string[] error;
            /// <summary>
            /// Chooses whether Process downloads the manifest before reading the local copy.
            /// </summary>
            private bool downloadMainManifest;
            private FileIntegrityChecker integrityChecker;

            /// <summary>
            /// Used when a manifest download is forced, so the source URL and retry count are
            /// needed.
            /// </summary>
            public HasVersionRequest(DirectoryInfo persistentPath, Predicate<string> fileFilterPredicate, string versionName,
                IServerUrl sourceUrl, int maxRetryAttempt , bool checkFileIntegrity)
            {
                this.versionName = versionName;
                this.sourceUrl = sourceUrl;
                this.maxRetryAttempt = maxRetryAttempt;
                this.checkFileIntegrity = checkFileIntegrity;
                PersistentPath = persistentPath;
                persistentPathFullName = PersistentPath.FullName;
                this.fileFilterPredicate = fileFilterPredicate;
                error = new string[0];
                HasVersion = false;
                downloadMainManifest = true;

                // The checker is built only when integrity checks are requested. Otherwise the
                // field stays null.
                if(checkFileIntegrity)
                    integrityChecker = new FileIntegrityChecker(new FileInfo( Path.Combine(persistentPath.FullName, versionName + "_checksum")));
            }

            /// <summary>
            /// Local-only variant: sourceUrl stays null and maxRetryAttempt stays 0, and neither is
            /// read because downloadMainManifest is false.
            /// </summary>
            public HasVersionRequest(DirectoryInfo persistentPath, Predicate<string> fileFilterPredicate, string versionName , bool checkFileIntegrity)
            {
                this.versionName = versionName;
                this.checkFileIntegrity = checkFileIntegrity;
                PersistentPath = persistentPath;
                persistentPathFullName = PersistentPath.FullName;
                this.fileFilterPredicate = fileFilterPredicate;
                error = new string[0];
                HasVersion = false;
                downloadMainManifest = false;

                if (checkFileIntegrity)
                    integrityChecker = new FileIntegrityChecker(new FileInfo(Path.Combine(persistentPath.FullName, versionName + "_checksum")));
            }

            /// <summary>
            /// Reports a missing manifest as an error. Otherwise it loads the manifest, counts
            /// missing bundles and sets HasVersion, setting Complete on both paths.
            /// </summary>
            public IEnumerator Process()
            {
                FileInfo manifestFile = new FileInfo(Path.Combine(persistentPathFullName, versionName));

                if (downloadMainManifest)
                {
                    DownloadProcess downloadProcess = new DownloadProcess(new DownloadFileMetadata[] {
                        new DownloadFileMetadata(sourceUrl.Combine(versionName), manifestFile)
                    }, maxRetryAttempt);

                    // The download report is not inspected here. The existence check below decides
                    // whether to continue.
                    yield return downloadProcess;
                }

                // Refresh discards any cached file state so Exists reflects the disk after the
                // download attempt.
                manifestFile.Refresh();

                if (!manifestFile.Exists)
                {
                    // HasVersion stays false, and Success becomes false through the non-empty
                    // error array.
                    error = new string[] { "Version manifest doesn't exist at: " + manifestFile.FullName };

                    Complete = true;

                    yield break;
                }

                ManifestInstance manifestInstance = new ManifestInstance("file://" + Path.Combine(persistentPathFullName, versionName));

                yield return StartCoroutine(manifestInstance.Load());

                List<DownloadFileMetadata> missingFiles = GetMissingFiles(manifestInstance, sourceUrl, persistentPathFullName, fileFilterPredicate, checkFileIntegrity, integrityChecker);

                manifestInstance.Unload();

                // True only when nothing is missing after filtering. With integrity checks on,
                // corrupt files were deleted above and count as missing.
                HasVersion = missingFiles.Count == 0;

                Complete = true;
            }

            public bool MoveNext()
            {
                return !Complete;
            }

            public void Reset()
            {
            }
            public object Current
            {
                get { return null; }
            }

            public bool Complete
            {
                get;
                private set;
            }
            public float Progress
            {
                get;
                private set;
            }

            public event Action<float> OnProgress;

            public bool Success
            {
                get { return Error.Length == 0; }
            }

            public string[] Error
            {
                get { return error; }
            }

            public bool HasVersion
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Brings the platform folder in line with one version: it fetches the manifest, deletes
        /// stray files, downloads missing or corrupt bundles and optionally verifies them.
        /// </summary>
        private class SyncLocalFilesRequest : ISyncLocalFilesRequest, IEnumerator, IDownloadReport
        {
            private DirectoryInfo PersistentPath;
            private string versionName;
            private string persistentPathFullName;
            private Predicate<string> fileFilterPredicate;
            private IServerUrl sourceUrl;
            private readonly bool checkFileIntegrity;
            private string[] error;
            private FileIntegrityChecker integrityChecker;

            public SyncLocalFilesRequest(DirectoryInfo persistentPath, Predicate<string> fileFilterPredicate, string versionName, IServerUrl sourceUrl , bool checkFileIntegrity)
            {
                this.versionName = versionName;
                this.sourceUrl = sourceUrl;
                this.checkFileIntegrity = checkFileIntegrity;
                PersistentPath = persistentPath;
                persistentPathFullName = PersistentPath.FullName;
                this.fileFilterPredicate = fileFilterPredicate;
                error = new string[0];

                if (checkFileIntegrity)
                    integrityChecker = new FileIntegrityChecker(new FileInfo(Path.Combine(persistentPath.FullName, versionName + "_checksum")));
            }

            /// <summary>
            /// Order matters. Missing files are computed before cleanup, and cleanup only deletes
            /// files outside the keep list, so the missing list stays valid. Verification runs only
            /// after the download report succeeds.
            /// </summary>
            public IEnumerator Sync(int maxRetryAttempt)
            {
                FileInfo manifestFile = new FileInfo(Path.Combine(persistentPathFullName, versionName));

                DownloadProcess downloadProcess = new DownloadProcess(new DownloadFileMetadata[] {
                    new DownloadFileMetadata(sourceUrl.Combine(versionName), manifestFile)
                }, maxRetryAttempt);

                yield return downloadProcess;

                IDownloadReport downloadReport = downloadProcess.DownloadReport;

                downloadProcess.Dispose();

                // On manifest failure the method stops before anything is deleted or downloaded.
                if (!downloadReport.Success)
                {
                    error = downloadReport.Error;
                    Complete = true;
                    yield break;
                }

                // Reads the manifest from the server URL even though a local copy was just
                // written.
                ManifestInstance manifestInstance = new ManifestInstance(sourceUrl.Combine(versionName).Url);

                yield return StartCoroutine(manifestInstance.Load());

                List<DownloadFileMetadata> missingFiles = GetMissingFiles(manifestInstance, sourceUrl, persistentPathFullName, fileFilterPredicate, checkFileIntegrity , integrityChecker);

                List<string> filesToKeep = new List<string>(manifestInstance.GetAllAssetBundles());

                // The manifest, versioning file and checksum file are not bundles, so they are
                // added here to survive cleanup.
                filesToKeep.Add(versionName);
                filesToKeep.Add("versioning.ab");
                filesToKeep.Add(versionName + "_checksum");

                ClearUnusedFiles(filesToKeep);

                manifestInstance.Unload();

                downloadProcess = new DownloadProcess(missingFiles, maxRetryAttempt);
                // Adds the handlers subscribed at this moment. Handlers added to this request
                // afterwards are not forwarded for this download, and if there are none, null is
                // added, which is a no-op.
                downloadProcess.OnProgress += OnProgress;
                yield return downloadProcess;
                downloadProcess.OnProgress -= OnProgress;

                downloadReport = downloadProcess.DownloadReport;

                downloadProcess.Dispose();

                // A failed download skips verification and exposes the download errors.
                if (!downloadReport.Success)
                {
                    error = downloadReport.Error;
                }
                else
                {
                    // Only files downloaded in this pass are verified. Files already present were
                    // checked inside GetMissingFiles.
                    if (checkFileIntegrity)
                    {
                        List<string> errors = new List<string>();

                        foreach (DownloadFileMetadata metadata in missingFiles) {

                            if (!integrityChecker.Check(metadata.Destination, metadata.AssetBundleName))
                            {
                                // Each corrupt file adds one entry, so Error can list several
                                // files at once.
                                errors.Add("Corrupted File: " + metadata.Destination);
                            }
                        }

                        if (errors.Count > 0)
                            error = errors.ToArray();

                        // The checker is disposed only on this path, after its last use.
                        if (integrityChecker != null)
                            integrityChecker.Dispose();
                    }
                }

                Complete = true;
            }

            /// <summary>
            /// Same cleanup rule as the public ClearUnusedFiles, but it takes the keep list
            /// directly instead of loading a manifest.
            /// </summary>
            private void ClearUnusedFiles(IEnumerable<string> filesToKeep)
            {
                // Produces the same prefix as the public cleanup, so "/d/AssetBundles/P/ui/menu"
                // is compared as "ui/menu".
                string pathFullName = persistentPathFullName.Replace("\\", "/") + "/";

                Dictionary<string, bool> requiredAssetbundleNames = filesToKeep.ToDictionary(a => a, a => true);

                IEnumerable<FileInfo> unusedFiles = PersistentPath.GetFiles("*.*", SearchOption.AllDirectories)
                    .Where(a => !requiredAssetbundleNames.ContainsKey(a.FullName.Replace("\\", "/").Replace(pathFullName, string.Empty)));

                foreach (FileInfo unusedFile in unusedFiles)
                {
                    unusedFile.Delete();
                }
            }

            public bool MoveNext()
            {
                return !Complete;
            }

            public void Reset()
            {
            }
            public object Current
            {
                get { return null; }
            }

            public bool Complete
            {
                get;
                private set;
            }

            public float Progress
            {
                get;
                private set;
            }

            public event Action<float> OnProgress;

            public bool Success
            {
                get
                {
                    return Error.Length == 0;
                }
            }

            public string[] Error
            {
                get
                {
                    return error;
                }
            }
        }

        /// <summary>
        /// Two-phase enumerator. The first MoveNext creates every request, and each later call
        /// polls them, writes finished files, retries failures and raises progress. It ends once no
        /// file is pending.
        /// </summary>
        private class DownloadProcess : IEnumerator, IDisposable
        {
            private readonly int maxRetry;
            /// <summary>
            /// Holds every file's status in input order and is never shrunk, so the final report
            /// sees all files, including those that gave up.
            /// </summary>
            private List<FileDownloadStatus> fileDownloadStatus;
            /// <summary>
            /// Positions in fileDownloadStatus that are still pending. A position is removed on
            /// success or when retries run out.
            /// </summary>
            private List<int> indexes;
            /// <summary>
            /// Starts as the setup closure and is swapped to Process after the first call.
            /// </summary>
            private Func<bool> process;
            private InternalDownloadReport downloadReport;
            /// <summary>
            /// Denominator for progress, fixed after setup.
            /// </summary>
            private int fileCount;


            public DownloadProcess(IEnumerable<DownloadFileMetadata> fileInfos, int maxRetry)
            {
                this.maxRetry = maxRetry;
                fileDownloadStatus = new List<FileDownloadStatus>();
                indexes = new List<int>();
                // Nothing is sent here. The files sequence is read, and the requests started, only
                // on the first MoveNext.
                process = BeginDownload(fileInfos);
            }

            private Func<bool> BeginDownload(IEnumerable<DownloadFileMetadata> files)
            {
                return () =>
                {


                    foreach (DownloadFileMetadata file in files)
                    {
                        FileInfo output = file.Destination;

                        // Creates the destination folder, so bundles in subfolders such as
                        // "ui/menu" can be written later.
                        if (output.Directory != null)
                            output.Directory.Create();

                        FileDownloadStatus downloadStatus = new FileDownloadStatus(file.Source.Url, output);

                        fileDownloadStatus.Add(downloadStatus);

                        // Each added index equals that status's position in the list.
                        indexes.Add(indexes.Count);
                    }

                    fileCount = fileDownloadStatus.Count;

                    // Later MoveNext calls poll instead of re-creating requests.
                    process = Process;

                    // Returns true so the caller keeps stepping, even with zero files. The next
                    // call then completes at once with a successful empty report.
                    return true;
                };


            }

            /// <summary>
            /// Starts with an empty handler so OnProgress can be invoked without a null check.
            /// </summary>
            public event Action<float> OnProgress = a => { };

            private bool Process()
            {
                float currentProgress = 0;

                // Entries are removed while iterating, so i is decremented to revisit the element
                // that slid into the current slot.
                for (int i = 0; i < indexes.Count; i++)
                {
                    int index = indexes[i];
                    FileDownloadStatus downloadStatus = fileDownloadStatus[index];

                    if (downloadStatus.Complete)
                    {
                        if (downloadStatus.Success)
                        {
                            indexes.RemoveAt(i);
                            i--;

                            log.Trace(new Log(() => string.Format("Creating file: {0} from url {1}", downloadStatus.Destination, downloadStatus.Url)));

                            // Create truncates any existing file, so a re-download fully replaces
                            // the old content.
                            using (FileStream fs = downloadStatus.Destination.Create())
                            {
                                byte[] content = downloadStatus.Data;
                                fs.Write(content, 0, content.Length);
                            }
                        }
                        else if (downloadStatus.RetryCount <= maxRetry)
                        {
                            downloadStatus.Retry();
                        }
                        else
                        {
                            // Out of retries: the file is no longer polled but keeps its failed
                            // status for the report.
                            indexes.RemoveAt(i);
                            i--;
                        }
                    }
                    else
                    {
                        // Only unfinished requests add partial progress. Finished files are
                        // counted through fileCount minus the pending count.
                        currentProgress += Mathf.Clamp01(downloadStatus.Progress);
                    }

                }

                int indexesCount = indexes.Count;

                // Example: with 4 files, one written and removed, two in flight at 0.5 and 0.25,
                // and one just retried contributing 0, progress is (0.75 + (4 − 3)) / 4 = 0.4375.
                float progress = fileCount == 0 ? 0 : ((currentProgress + (fileCount - indexesCount)) / fileCount);

                OnProgress(progress);

                bool complete = indexesCount == 0;

                if (complete)
                {
                    // Collects the error text of every file that did not succeed. An empty array
                    // makes the report successful.
                    downloadReport = new InternalDownloadReport(fileDownloadStatus.Where(a => !a.Success).Select(a => a.Error).ToArray());
                }

                // Returning false ends any coroutine that yielded this process.
                return !complete;
            }

            public bool MoveNext()
            {
                return process();
            }

            public void Reset()
            {

            }
            public object Current
            {
                get { return null; }
            }

            /// <summary>
            /// Null until Process finishes, so it must be read only after the process completes.
            /// </summary>
            public IDownloadReport DownloadReport
            {
                get
                {
                    return downloadReport;
                }
            }

            /// <summary>
            /// Disposes every request and clears the state. Calling MoveNext afterwards would throw
            /// because process is null.
            /// </summary>
            public void Dispose()
            {
                foreach (FileDownloadStatus status in fileDownloadStatus)
                {
                    status.Dispose();
                }

                fileDownloadStatus = null;
                indexes = null;
                process = null;
            }

            /// <summary>
            /// Wraps one UnityWebRequest for a single URL. The request is sent as soon as the
            /// object is constructed.
            /// </summary>
            private sealed class FileDownloadStatus : IDisposable
            {

                private readonly string sourceUrl;

                public FileInfo Destination
                {
                    get;
                    private set;
                }

                private UnityWebRequest Request
                {
                    get;

                    set;
                }

                public FileDownloadStatus(string sourceUrl, FileInfo destination)
                {
                    this.sourceUrl = sourceUrl;
                    Destination = destination;

                    log.Trace(new Log(() => string.Format("Downloading: {0} to {1}", sourceUrl, destination)));

                    SendRequest();
                }

                private void SendRequest()
                {
                    Request = UnityWebRequest.Get(sourceUrl);
                    Request.Send();
                }

                public bool Complete
                {
                    get { return Request.isDone; }
                }

                public bool Success
                {
                    // A response counts as failed if Unity reports an error or the HTTP status
                    // code is 400 or higher, for example 404.
                    get { return !Request.isError && Request.responseCode < 400; }
                }

                public string Error
                {
                    // Built from the current request, so after a retry it shows the latest
                    // attempt's error.
                    get { return "Error while downloading : " + Request.url + " --> " + Request.error; }
                }

                public float Progress
                {
                    get { return Request.downloadProgress; }
                }

                public int RetryCount
                {
                    get;
                    private set;
                }

                public byte[] Data
                {
                    // Returns an empty array when the download failed, so callers never get
                    // handler data from a failed request.
                    get { return Success ? Request.downloadHandler.data : new byte[0]; }
                }

                public string Url { get { return sourceUrl; } }

                public void Dispose()
                {
                    if (Request != null)
                    {
                        Request.Dispose();
                        Request = null;
                    }
                }

                /// <summary>
                /// Increments the counter and then resends, replacing Request with a new one for
                /// the same URL.
                /// </summary>
                public void Retry()
                {
                    RetryCount++;

                    SendRequest();
                }
            }

            /// <summary>
            /// Immutable result of a DownloadProcess. Success is derived once from whether the
            /// error array is empty.
            /// </summary>
            private sealed class InternalDownloadReport : IDownloadReport
            {
                public bool Success
                {
                    get;
                    private set;
                }

                public string[] Error
                {
                    get;
                    private set;
                }

                public InternalDownloadReport(string[] error)
                {
                    Error = error;
                    Success = Error.Length == 0;
                }
            }
        }
    }
}
