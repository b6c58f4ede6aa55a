// Stand-in for SixLabors.ImageSharp.Drawing (not served at a version that fits ImageSharp
// 1.0.0-beta0005): TextGraphicsOptions, Fill and DrawText, with only the members Torrimex Print
// calls. Text is laid out by SixLabors.Fonts and filled with a non-zero winding scanline fill.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SixLabors.Fonts;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing.Processors;
using SixLabors.Primitives;

namespace SixLabors.ImageSharp.Processing
{
    /// <summary>How DrawText lays out text.</summary>
    public class TextGraphicsOptions
    {
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Left;

        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Top;

        /// <summary>Width to wrap text at; 0 or less means no wrapping.</summary>
        public float WrapTextWidth { get; set; }

        /// <summary>Dots per inch of the target.</summary>
        public float Dpi { get; set; } = 72;
    }

    /// <summary>Fill and DrawText on an image processing context.</summary>
    public static class DrawingExtensions
    {
        /// <summary>Sets every pixel to the colour.</summary>
        public static IImageProcessingContext<TPixel> Fill<TPixel>(this IImageProcessingContext<TPixel> source, TPixel color)
            where TPixel : struct, IPixel<TPixel>
        {
            // Each pixel is overwritten with the colour, so any alpha in it is stored as is;
            // ImageSharp.Drawing's Fill instead blends the colour over the existing pixels
            // according to the graphics options.
            return source.ApplyProcessor(new DelegateProcessor<TPixel>(image =>
            {
                for (var y = 0; y < image.Height; y++)
                {
                    for (var x = 0; x < image.Width; x++)
                    {
                        image[x, y] = color;
                    }
                }
            }));
        }

        /// <summary>
        /// Draws the text in the colour; location is where the alignment anchors it (for
        /// centred alignment, the left end of the wrap width and the middle of the text).
        /// </summary>
        public static IImageProcessingContext<TPixel> DrawText<TPixel>(this IImageProcessingContext<TPixel> source, TextGraphicsOptions options, string text, Font font, TPixel color, PointF location)
            where TPixel : struct, IPixel<TPixel>
        {
            var renderer = new OutlineCollector();
            var textOptions = new TextOptions(font)
            {
                Dpi = options.Dpi,
                Origin = new Vector2(location.X, location.Y),
                WrappingLength = options.WrapTextWidth > 0 ? options.WrapTextWidth : -1,
                HorizontalAlignment = options.HorizontalAlignment,
                VerticalAlignment = options.VerticalAlignment
            };
            if (options.WrapTextWidth > 0 && options.HorizontalAlignment == HorizontalAlignment.Center)
            {
                textOptions.Origin = new Vector2(location.X + options.WrapTextWidth / 2, location.Y);
                textOptions.TextAlignment = TextAlignment.Center;
            }

            TextRenderer.RenderTextTo(renderer, text, textOptions);
            return source.ApplyProcessor(new DelegateProcessor<TPixel>(image => renderer.FillInto(image, color)));
        }

        private class DelegateProcessor<TPixel> : IImageProcessor<TPixel>
            where TPixel : struct, IPixel<TPixel>
        {
            private readonly Action<Image<TPixel>> _apply;

            public DelegateProcessor(Action<Image<TPixel>> apply)
            {
                _apply = apply;
            }

            public void Apply(Image<TPixel> source, Rectangle sourceRectangle)
            {
                // The sourceRectangle argument is ignored, and the delegate always gets the whole
                // image, unlike ImageSharp's own processors, which keep their work inside that
                // rectangle.
                _apply(source);
            }
        }

        /// <summary>Collects glyph outlines as polygons (curves flattened).</summary>
        private class OutlineCollector : IGlyphRenderer
        {
            private const int CurveSteps = 8;
            private readonly List<List<Vector2>> _polygons = new List<List<Vector2>>();
            private List<Vector2> _current;
            private Vector2 _last;

            public void BeginFigure()
            {
                _current = new List<Vector2>();
                _polygons.Add(_current);
            }

            public void MoveTo(Vector2 point)
            {
                BeginFigure();
                _current.Add(point);
                _last = point;
            }

            public void LineTo(Vector2 point)
            {
                _current.Add(point);
                _last = point;
            }

            public void QuadraticBezierTo(Vector2 secondControlPoint, Vector2 point)
            {
                var start = _last;
                for (var i = 1; i <= CurveSteps; i++)
                {
                    var t = i / (float)CurveSteps;
                    LineTo((1 - t) * (1 - t) * start + 2 * (1 - t) * t * secondControlPoint + t * t * point);
                }
            }

            public void CubicBezierTo(Vector2 secondControlPoint, Vector2 thirdControlPoint, Vector2 point)
            {
                var start = _last;
                for (var i = 1; i <= CurveSteps; i++)
                {
                    var t = i / (float)CurveSteps;
                    var u = 1 - t;
                    LineTo(u * u * u * start + 3 * u * u * t * secondControlPoint + 3 * u * t * t * thirdControlPoint + t * t * t * point);
                }
            }

            public void EndFigure()
            {
            }

            public void BeginText(FontRectangle bounds)
            {
            }

            public void EndText()
            {
            }

            public bool BeginGlyph(FontRectangle bounds, GlyphRendererParameters parameters)
            {
                return true;
            }

            public void EndGlyph()
            {
            }

            public TextDecorations EnabledDecorations()
            {
                return TextDecorations.None;
            }

            public void SetDecoration(TextDecorations textDecorations, Vector2 start, Vector2 end, float thickness)
            {
            }

            /// <summary>Fills the outlines (non-zero winding), sampling each pixel's centre.</summary>
            public void FillInto<TPixel>(Image<TPixel> image, TPixel color)
                where TPixel : struct, IPixel<TPixel>
            {
                var edges = _polygons.Where(p => p.Count > 2)
                    .SelectMany(p => p.Select((a, i) => (a, b: p[(i + 1) % p.Count])))
                    .Where(e => e.a.Y != e.b.Y)
                    .ToList();
                for (var y = 0; y < image.Height; y++)
                {
                    var sy = y + 0.5f;
                    var crossings = edges
                        .Where(e => (e.a.Y <= sy && e.b.Y > sy) || (e.b.Y <= sy && e.a.Y > sy))
                        .Select(e => (x: e.a.X + (sy - e.a.Y) * (e.b.X - e.a.X) / (e.b.Y - e.a.Y), dir: e.b.Y > e.a.Y ? 1 : -1))
                        .OrderBy(c => c.x)
                        .ToList();
                    var winding = 0;
                    for (var i = 0; i < crossings.Count - 1; i++)
                    {
                        winding += crossings[i].dir;
                        if (winding == 0)
                        {
                            continue;
                        }

                        var from = Math.Max(0, (int)Math.Ceiling(crossings[i].x - 0.5f));
                        var to = Math.Min(image.Width - 1, (int)Math.Floor(crossings[i + 1].x - 0.5f));
                        for (var x = from; x <= to; x++)
                        {
                            // A pixel is either fully painted or left alone, depending on whether
                            // its centre lies inside the outline; ImageSharp.Drawing anti-aliases
                            // glyph edges by default, which this stub never does.
                            image[x, y] = color;
                        }
                    }
                }
            }
        }
    }
}
