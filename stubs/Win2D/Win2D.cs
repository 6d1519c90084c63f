// Stand-in for Win2D (Microsoft.Graphics.Win2D), which NuGet does not serve here. Only the members
// PrideNo's composition code calls: path geometry built from figures (kept as a list of figures) and
// the composite effect description handed to the compositor. Nothing is drawn; Win2D's native
// rasterizer is not replaced.
using System;
using System.Collections.Generic;
using System.Numerics;
using Windows.Graphics;
using Windows.Graphics.Effects;

namespace Microsoft.Graphics.Canvas
{
    public enum CanvasComposite
    {
        SourceOver = 0,
        DestinationOver = 1,
        SourceIn = 2,
        DestinationIn = 3,
        SourceOut = 4,
        DestinationOut = 5,
        SourceAtop = 6,
        DestinationAtop = 7,
        Xor = 8,
        Add = 9,
        Copy = 10,
    }
}

namespace Microsoft.Graphics.Canvas.Geometry
{
    public enum CanvasFilledRegionDetermination
    {
        Alternate = 0,
        Winding = 1,
    }

    public enum CanvasFigureLoop
    {
        Open = 0,
        Closed = 1,
    }

    /// <summary>One figure of a path: its start point, its segments' points and whether it closes.</summary>
    public sealed class CanvasFigure
    {
        public Vector2 Start { get; init; }
        public List<Vector2[]> Segments { get; } = new();
        public CanvasFigureLoop Loop { get; set; }
    }

    /// <summary>Collects figures of lines and cubic Béziers for CanvasGeometry.CreatePath.</summary>
    public sealed class CanvasPathBuilder : IDisposable
    {
        internal readonly List<CanvasFigure> Figures = new();
        internal CanvasFilledRegionDetermination FillRule = CanvasFilledRegionDetermination.Alternate;
        private CanvasFigure _current;

        public CanvasPathBuilder(object resourceCreator) { }

        public void SetFilledRegionDetermination(CanvasFilledRegionDetermination value) => FillRule = value;

        public void BeginFigure(Vector2 startPoint)
        {
            if (_current != null) throw new InvalidOperationException("A figure is already open.");
            _current = new CanvasFigure { Start = startPoint };
        }

        public void AddLine(Vector2 endPoint) => Open().Segments.Add(new[] { endPoint });

        public void AddCubicBezier(Vector2 controlPoint1, Vector2 controlPoint2, Vector2 endPoint)
            => Open().Segments.Add(new[] { controlPoint1, controlPoint2, endPoint });

        public void EndFigure(CanvasFigureLoop figureLoop)
        {
            var figure = Open();
            figure.Loop = figureLoop;
            Figures.Add(figure);
            _current = null;
        }

        private CanvasFigure Open() => _current ?? throw new InvalidOperationException("No figure is open.");

        public void Dispose() { }
    }

    /// <summary>A path or a group of geometries, usable as a CompositionPath source.</summary>
    public sealed class CanvasGeometry : IGeometrySource2D, IDisposable
    {
        public IReadOnlyList<CanvasFigure> Figures { get; }
        public IReadOnlyList<CanvasGeometry> Children { get; }
        public CanvasFilledRegionDetermination FilledRegionDetermination { get; }

        private CanvasGeometry(IReadOnlyList<CanvasFigure> figures, IReadOnlyList<CanvasGeometry> children, CanvasFilledRegionDetermination fill)
        {
            Figures = figures;
            Children = children;
            FilledRegionDetermination = fill;
        }

        public static CanvasGeometry CreatePath(CanvasPathBuilder pathBuilder)
            => new(pathBuilder.Figures.ToArray(), Array.Empty<CanvasGeometry>(), pathBuilder.FillRule);

        public static CanvasGeometry CreateGroup(object resourceCreator, CanvasGeometry[] geometries, CanvasFilledRegionDetermination filledRegionDetermination)
            => new(Array.Empty<CanvasFigure>(), geometries, filledRegionDetermination);

        public void Dispose() { }
    }
}

namespace Microsoft.Graphics.Canvas.Effects
{
    /// <summary>Composites its sources with one blend mode (a description for the compositor).</summary>
    public sealed class CompositeEffect : IGraphicsEffect
    {
        public CanvasComposite Mode { get; set; } = CanvasComposite.SourceOver;
        public IList<IGraphicsEffectSource> Sources { get; } = new List<IGraphicsEffectSource>();
        public string Name { get; set; } = string.Empty;
    }
}
