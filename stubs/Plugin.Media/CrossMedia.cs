// Stand-in for the Xam.Plugin.Media package: the device camera. DEVICE_CAMERA=off means the
// device has none. A photo is a blank white JPEG written, as the camera app does, under the
// app's external files folder ($DEVICE_DIR/files, DEVICE_DIR defaulting to ./device).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly Lazy<IMedia> current = new Lazy<IMedia>(() => new DeviceCamera());

        public static IMedia Current => current.Value;
    }

    class DeviceCamera : IMedia
    {
        /// <summary>The camera's own frame, portrait as the phone is held.</summary>
        const int FrameWidth = 480, FrameHeight = 640;

        /// <summary>Time for the camera app to open over the calling page and take the shot.</summary>
        static readonly TimeSpan ShotTime = TimeSpan.FromMilliseconds(200);

        static bool HasCamera =>
            !string.Equals(Environment.GetEnvironmentVariable("DEVICE_CAMERA")?.Trim(), "off", StringComparison.OrdinalIgnoreCase);

        public bool IsCameraAvailable => HasCamera;

        public bool IsTakePhotoSupported => HasCamera;

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (!HasCamera)
                throw new NotSupportedException("No camera on this device.");
            options = options ?? new StoreCameraMediaOptions();

            // The camera app opens over the calling page: the shot comes back later, never inline.
            await Task.Delay(ShotTime).ConfigureAwait(false);

            string folder = Path.Combine(ExternalFilesDir(), "Pictures", options.Directory?.Trim() ?? "");
            Directory.CreateDirectory(folder);
            string path = UniquePath(folder, FileName(options.Name));

            var (width, height) = PhotoSizeOf(options);
            int quality = Math.Max(0, Math.Min(100, options.CompressionQuality));
            using (var surface = SKSurface.Create(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Opaque)))
            {
                surface.Canvas.Clear(SKColors.White);
                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
                using (var file = File.Create(path))
                    data.SaveTo(file);
            }
            return new MediaFile(path);
        }

        static string ExternalFilesDir()
        {
            string device = Environment.GetEnvironmentVariable("DEVICE_DIR");
            if (string.IsNullOrWhiteSpace(device))
                device = "./device";
            return Path.GetFullPath(Path.Combine(device, "files"));
        }

        static string FileName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                name = "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            name = Path.GetFileName(name.Trim());
            return name.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ? name : name + ".jpg";
        }

        /// <summary>The camera never overwrites a photo: a taken name gets _1, _2, ...</summary>
        static string UniquePath(string folder, string fileName)
        {
            string path = Path.Combine(folder, fileName);
            string stem = Path.GetFileNameWithoutExtension(fileName), ext = Path.GetExtension(fileName);
            for (int i = 1; File.Exists(path); i++)
                path = Path.Combine(folder, stem + "_" + i + ext);
            return path;
        }

        static (int, int) PhotoSizeOf(StoreCameraMediaOptions options)
        {
            double scale = 1;
            if (options.PhotoSize == PhotoSize.MaxWidthHeight && options.MaxWidthHeight > 0)
                scale = (double)options.MaxWidthHeight.Value / Math.Max(FrameWidth, FrameHeight);
            else if (options.PhotoSize == PhotoSize.Custom && options.CustomPhotoSize > 0)
                scale = options.CustomPhotoSize / 100.0;
            return (Math.Max(1, (int)Math.Round(FrameWidth * scale)), Math.Max(1, (int)Math.Round(FrameHeight * scale)));
        }
    }
}
