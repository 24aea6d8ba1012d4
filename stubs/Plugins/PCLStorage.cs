// Stand-in for the PCLStorage package: the app's local folder on System.IO, under the device folder
// (BRIBEVIA_DEVICE_DIR). Only the members the core calls.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Maps local storage to a "local" folder under the device folder, created whenever its path is
    /// read, and reads or writes files as whole text.
    /// </summary>
    public enum ExistenceCheckResult { NotFound, FileExists, FolderExists }
    /// <summary>
    /// Real PCLStorage also offers GenerateUniqueName, FailIfExists and OpenIfExists; this stub has
    /// only ReplaceExisting, and CreateFileAsync ignores the option it is given.
    /// </summary>
    public enum CreationCollisionOption { ReplaceExisting }

    public interface IFile
    {
        string Path { get; }
        Task<string> ReadAllTextAsync();
        Task WriteAllTextAsync(string contents);
    }

    public interface IFolder
    {
        string Path { get; }
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFile> GetFileAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public class FileSystem : IFileSystem
    {
        public static IFileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage { get; } = new LocalFolder();

        /// <summary>The device's folder, read on each use so a run or test can point it elsewhere.</summary>
        public static string DeviceDirectory =>
            Environment.GetEnvironmentVariable("BRIBEVIA_DEVICE_DIR") is { Length: > 0 } dir
                ? dir
                : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bribevia-device");
    }

    class LocalFolder : IFolder
    {
        public string Path
        {
            get
            {
                var path = System.IO.Path.Combine(FileSystem.DeviceDirectory, "local");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
        }

        public Task<IFile> GetFileAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        // ReplaceExisting, the only option the core passes: a new empty file in place of any old one.
        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            File.WriteAllText(path, "");
            return Task.FromResult<IFile>(new LocalFile(path));
        }
    }

    class LocalFile : IFile
    {
        public LocalFile(string path) { Path = path; }

        public string Path { get; }

        public Task<string> ReadAllTextAsync() => File.ReadAllTextAsync(Path);

        public Task WriteAllTextAsync(string contents) => File.WriteAllTextAsync(Path, contents ?? "");
    }
}
