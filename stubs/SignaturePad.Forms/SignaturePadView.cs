// Stand-in for the Xamarin.Controls.SignaturePad.Forms package: the pad a signer draws on.
// The device's finger draws on it through DrawStroke; GetImageStreamAsync renders the strokes
// with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// Strokes reach this pad only through DrawStroke and are kept for Points and
    /// GetImageStreamAsync. It reads no touch and draws no ink on screen, unlike the library's pad,
    /// which records the finger's strokes and shows them as they are drawn.
    /// </summary>
    public class SignaturePadView : ContentView
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(
            nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(
            nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);

        public static readonly BindableProperty ClearTextProperty = BindableProperty.Create(
            nameof(ClearText), typeof(string), typeof(SignaturePadView), "Clear",
            propertyChanged: (b, o, n) => ((SignaturePadView)b).clearButton.Text = (string)n);

        public static readonly BindableProperty CaptionTextProperty = BindableProperty.Create(
            nameof(CaptionText), typeof(string), typeof(SignaturePadView), "",
            propertyChanged: (b, o, n) => ((SignaturePadView)b).UpdateLabel(((SignaturePadView)b).captionLabel, (string)n));

        public static readonly BindableProperty PromptTextProperty = BindableProperty.Create(
            nameof(PromptText), typeof(string), typeof(SignaturePadView), "",
            propertyChanged: (b, o, n) => ((SignaturePadView)b).UpdateLabel(((SignaturePadView)b).promptLabel, (string)n));

        /// <summary>Between two strokes in <see cref="Points"/>; no touch lands on it.</summary>
        static readonly Point StrokeSeparator = new Point(double.NaN, double.NaN);

        /// <summary>Blank border around the strokes in the exported image, in pixels.</summary>
        const int ImageMargin = 10;

        readonly List<Point[]> strokes = new List<Point[]>();
        readonly Label promptLabel = new Label { IsVisible = false };
        readonly Label captionLabel = new Label { IsVisible = false, HorizontalTextAlignment = TextAlignment.Center };
        readonly Button clearButton = new Button { Text = "Clear", IsVisible = false };

        public event EventHandler StrokeCompleted;
        public event EventHandler Cleared;

        public SignaturePadView()
        {
            clearButton.Clicked += (s, e) => Clear();
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                }
            };
            grid.Children.Add(clearButton, 0, 0);
            grid.Children.Add(promptLabel, 0, 1);
            grid.Children.Add(captionLabel, 0, 2);
            Content = grid;
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        /// <summary>Text of the button that clears the pad; the button shows while something is drawn.</summary>
        public string ClearText
        {
            get => (string)GetValue(ClearTextProperty);
            set => SetValue(ClearTextProperty, value);
        }

        /// <summary>Text under the signing line.</summary>
        public string CaptionText
        {
            get => (string)GetValue(CaptionTextProperty);
            set => SetValue(CaptionTextProperty, value);
        }

        /// <summary>Text at the start of the signing line.</summary>
        public string PromptText
        {
            get => (string)GetValue(PromptTextProperty);
            set => SetValue(PromptTextProperty, value);
        }

        public bool IsBlank => strokes.Count == 0;

        /// <summary>
        /// Every point drawn, stroke after stroke, with a point of NaN coordinates between two
        /// strokes. Setting it replaces the drawing (raising no event), so what was read can be put
        /// back.
        /// </summary>
        public IEnumerable<Point> Points
        {
            get
            {
                var all = new List<Point>();
                foreach (var stroke in strokes)
                {
                    if (all.Count > 0)
                        all.Add(StrokeSeparator);
                    all.AddRange(stroke);
                }
                return all;
            }
            set
            {
                strokes.Clear();
                var current = new List<Point>();
                foreach (var p in value ?? Enumerable.Empty<Point>())
                {
                    if (double.IsNaN(p.X) || double.IsNaN(p.Y))
                    {
                        if (current.Count > 0)
                            strokes.Add(current.ToArray());
                        current.Clear();
                    }
                    else
                        current.Add(p);
                }
                if (current.Count > 0)
                    strokes.Add(current.ToArray());
                clearButton.IsVisible = !IsBlank;
            }
        }

        /// <summary>The finger draws one stroke through these points, in view coordinates.</summary>
        public void DrawStroke(IEnumerable<Point> stroke)
        {
            var points = (stroke ?? Enumerable.Empty<Point>())
                .Where(p => !double.IsNaN(p.X) && !double.IsNaN(p.Y))
                .ToArray();
            if (points.Length == 0)
                return;
            strokes.Add(points);
            clearButton.IsVisible = true;
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            strokes.Clear();
            clearButton.IsVisible = false;
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The strokes drawn with StrokeColor and StrokeWidth on the pad's background colour
        /// (transparent when it has none; white for JPEG), cropped to the strokes with a small
        /// margin. A blank pad gives null.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format)
        {
            if (IsBlank)
                return Task.FromResult<Stream>(null);

            float width = StrokeWidth > 0 ? StrokeWidth : 1f;
            var all = strokes.SelectMany(s => s).ToList();
            double minX = all.Min(p => p.X), minY = all.Min(p => p.Y);
            double maxX = all.Max(p => p.X), maxY = all.Max(p => p.Y);
            float offset = ImageMargin + width / 2;
            int w = (int)Math.Ceiling(maxX - minX + 2 * offset);
            int h = (int)Math.Ceiling(maxY - minY + 2 * offset);

            SKColor background = BackgroundColor.IsDefault
                ? (format == SignatureImageFormat.Jpeg ? SKColors.White : SKColors.Transparent)
                : ToSkia(BackgroundColor);
            SKColor ink = StrokeColor.IsDefault ? SKColors.Black : ToSkia(StrokeColor);

            var info = new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Premul);
            using (var surface = SKSurface.Create(info))
            using (var paint = new SKPaint
            {
                Color = ink,
                StrokeWidth = width,
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
            })
            {
                var canvas = surface.Canvas;
                canvas.Clear(background);
                foreach (var stroke in strokes)
                {
                    var pts = stroke
                        .Select(p => new SKPoint((float)(p.X - minX) + offset, (float)(p.Y - minY) + offset))
                        .ToArray();
                    if (pts.Length == 1)
                    {
                        // A tap leaves a dot.
                        paint.Style = SKPaintStyle.Fill;
                        canvas.DrawCircle(pts[0], width / 2, paint);
                        paint.Style = SKPaintStyle.Stroke;
                        continue;
                    }
                    using (var path = new SKPath())
                    {
                        path.MoveTo(pts[0]);
                        for (int i = 1; i < pts.Length; i++)
                            path.LineTo(pts[i]);
                        canvas.DrawPath(path, paint);
                    }
                }
                canvas.Flush();

                using (var image = surface.Snapshot())
                using (var data = format == SignatureImageFormat.Jpeg
                    ? image.Encode(SKEncodedImageFormat.Jpeg, 90)
                    : image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    Stream result = new MemoryStream(data.ToArray());
                    return Task.FromResult(result);
                }
            }
        }

        void UpdateLabel(Label label, string text)
        {
            label.Text = text;
            label.IsVisible = !string.IsNullOrEmpty(text);
        }

        static SKColor ToSkia(Color c) =>
            new SKColor(ToByte(c.R), ToByte(c.G), ToByte(c.B), ToByte(c.A));

        static byte ToByte(double v) => (byte)Math.Round(Math.Max(0, Math.Min(1, v)) * 255);
    }
}
