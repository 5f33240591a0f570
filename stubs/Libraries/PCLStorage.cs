// Stand-in for PCLStorage: folders and files on the real file system, under the device's
// app-data folder.
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption
    {
        GenerateUniqueName,
        ReplaceExisting,
        FailIfExists,
        OpenIfExists
    }

    public interface IFolder
    {
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public interface IFile
    {
        string Path { get; }
    }

    public static class FileSystem
    {
        public static FileSystemImplementation Current { get; } = new FileSystemImplementation();
    }

    public class FileSystemImplementation
    {
        public IFolder LocalStorage => new LocalFolder(DeviceSettings.AppDataFolder);
    }

    public static class FileExtensions
    {
        public static Task<string> ReadAllTextAsync(this IFile file) => Task.FromResult(File.ReadAllText(file.Path));

        public static Task WriteAllTextAsync(this IFile file, string contents)
        {
            File.WriteAllText(file.Path, contents);
            return Task.CompletedTask;
        }
    }

    internal class LocalFolder : IFolder
    {
        public LocalFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            // GenerateUniqueName and FailIfExists both open an existing file here, where
            // PCLStorage makes a new unique name or throws; CreateFolderAsync likewise ignores its
            // option entirely.
            if (!File.Exists(path) || option == CreationCollisionOption.ReplaceExisting)
            {
                File.WriteAllText(path, string.Empty);
            }

            return Task.FromResult<IFile>(new LocalFile(path));
        }
    }

    internal class LocalFile : IFile
    {
        public LocalFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
