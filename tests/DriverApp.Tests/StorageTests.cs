using System;
using System.IO;
using System.Threading.Tasks;
using DriverApp.Models;
using Xunit;

namespace DriverApp.Tests
{
    public class StorageTests
    {
        [Fact]
        public async Task TheCacheIsKeptInTheStorageFolder()
        {
            string lFolder = Path.Combine(Path.GetTempPath(), "driverapp-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("DRIVERAPP_STORAGE", lFolder);
            var lStorage = new StorageModel();
            await lStorage.SaveToStorage(new CacheModel { UID = "abc", ApiUrl = "http://127.0.0.1:5080/api/driver/" });

            CacheModel lCache = await new StorageModel().LoadFromStorage();

            Assert.Equal("abc", lCache.UID);
            Assert.True(File.Exists(Path.Combine(lFolder, "DriverStorage", "DriverStorage.json")));
        }
    }
}
