// Stand-in for the Xam.Plugin.Media package: the camera interface, the capture options and the
// photo file it returns.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public enum PhotoSize
    {
        /// <summary>The camera's own frame.</summary>
        Full,
        /// <summary>CustomPhotoSize percent of the camera's frame.</summary>
        Custom,
        /// <summary>The longer side scaled to MaxWidthHeight.</summary>
        MaxWidthHeight
    }

    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class StoreCameraMediaOptions
    {
        /// <summary>Folder under Pictures of the app's external files folder.</summary>
        public string Directory { get; set; }
        /// <summary>File name; ".jpg" is added when missing.</summary>
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
        /// <summary>JPEG quality, 0 to 100.</summary>
        public int CompressionQuality { get; set; } = 100;
        /// <summary>Percent of the camera's frame, used with PhotoSize.Custom.</summary>
        public int CustomPhotoSize { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int? MaxWidthHeight { get; set; }
        public CameraDevice DefaultCamera { get; set; } = CameraDevice.Rear;
    }

    public sealed class MediaFile : IDisposable
    {
        bool disposed;

        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>A new read stream on the photo at each call.</summary>
        public Stream GetStream()
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(MediaFile));
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
