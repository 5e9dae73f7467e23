// Stand-in for the PCLStorage package (not served here): the app's local storage as real files in
// the folder that the setting DRIVERAPP_STORAGE names, else under the user's local application data.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Only OpenIfExists is defined here, while PCLStorage's enum also offers GenerateUniqueName,
    /// ReplaceExisting and FailIfExists. CreateFolderAsync and CreateFileAsync below ignore their
    /// Option argument and always open a folder or file that already exists.
    /// </summary>
    public enum CreationCollisionOption { OpenIfExists }

    public interface IFolder
    {
        Task<IFolder> CreateFolderAsync(string Name, CreationCollisionOption Option);
        Task<IFile> CreateFileAsync(string Name, CreationCollisionOption Option);
        Task DeleteAsync();
    }

    public interface IFile
    {
        Task WriteAllTextAsync(string Contents);
        Task<string> ReadAllTextAsync();
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage
        {
            get
            {
                string lPath = Environment.GetEnvironmentVariable("DRIVERAPP_STORAGE");
                if (String.IsNullOrEmpty(lPath))
                {
                    lPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DriverApp");
                }
                Directory.CreateDirectory(lPath);
                return new LocalFolder(lPath);
            }
        }
    }

    class LocalFolder : IFolder
    {
        readonly string mPath;

        public LocalFolder(string FolderPath) { mPath = FolderPath; }

        public Task<IFolder> CreateFolderAsync(string Name, CreationCollisionOption Option)
        {
            string lPath = Path.Combine(mPath, Name);
            Directory.CreateDirectory(lPath);
            return Task.FromResult<IFolder>(new LocalFolder(lPath));
        }

        public Task<IFile> CreateFileAsync(string Name, CreationCollisionOption Option)
        {
            string lPath = Path.Combine(mPath, Name);
            if (!File.Exists(lPath))
            {
                File.WriteAllText(lPath, "");
            }
            return Task.FromResult<IFile>(new LocalFile(lPath));
        }

        public Task DeleteAsync()
        {
            Directory.Delete(mPath, true);
            return Task.CompletedTask;
        }
    }

    class LocalFile : IFile
    {
        readonly string mPath;

        public LocalFile(string FilePath) { mPath = FilePath; }

        public Task WriteAllTextAsync(string Contents)
        {
            File.WriteAllText(mPath, Contents ?? "");
            return Task.CompletedTask;
        }

        public Task<string> ReadAllTextAsync()
        {
            return Task.FromResult(File.ReadAllText(mPath));
        }
    }
}
