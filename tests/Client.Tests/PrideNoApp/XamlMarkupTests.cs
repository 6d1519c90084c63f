/*
 * Checks the XAML files the client projects ship as Content without running the XAML compiler. It
 * first finds the solution root and gathers the exported types of the app assemblies, WinUI, the
 * Windows SDK and every assembly they reference, indexing the non-generic ones by simple name. The
 * main test walks each shipped file element by element, resolving element names through the
 * presentation namespace list or a using: namespace and checking every attribute; it then matches
 * the x:Name lookups in each *.g.cs part against the markup that part loads. A second test checks
 * that resource keys the PrideNo sources read from Application.Current.Resources are keys in
 * App.xaml. Faults go into one list, so a single run reports them all.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Client.Tests.PrideNoApp;

/// <summary>
/// The markup the WinUI parts ship as content, as Application.LoadComponent reads it at run time (the
/// XAML compiler cannot run here): it parses, it names no event (the *.g.cs parts attach them), each
/// attribute is a property of its element's type (or an attached property of its owner), and each
/// x:Name a *.g.cs part looks up is in the markup it loads.
/// </summary>
public class XamlMarkupTests
{
    private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
    private const string XamlLanguage = "http://schemas.microsoft.com/winfx/2006/xaml";
    private const string Compatibility = "http://schemas.openxmlformats.org/markup-compatibility/2006";

    /// <summary>
    /// Found by climbing from the test output folder; every relative path in a fault message is
    /// taken against it.
    /// </summary>
    private static readonly string Root = FindRoot();

    // The parts' types, WinUI's and the Windows SDK's (Color), and those of every assembly they reference.
    private static readonly Type[] Types = new[] { typeof(global::PrideNo.App), typeof(global::VelraNo.App), typeof(Microsoft.UI.Xaml.Controls.Button), typeof(Windows.UI.Color) }
        .Select(t => t.Assembly)
        .SelectMany(a => a.GetReferencedAssemblies().Select(TryLoad).Append(a))
        .Where(a => a is not null).Distinct()
        .SelectMany(a => { try { return a!.GetExportedTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>(); } })
        .ToArray();

    /// <summary>
    /// Generic types are left out because their reflection names carry an arity suffix such as
    /// List`1 that no element name matches. Types sharing a simple name stay grouped so Resolve can
    /// pick one by namespace.
    /// </summary>
    private static readonly Dictionary<string, Type[]> ByName = Types.Where(t => !t.IsGenericType)
        .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.ToArray());

    /// <summary>
    /// Order matters: for the presentation namespace, Resolve returns the candidate from the first
    /// namespace here that holds the name, so Controls is tried before Media and Windows.UI (for
    /// Color) comes last.
    /// </summary>
    private static readonly string[] PresentationNamespaces = ["Microsoft.UI.Xaml.Controls", "Microsoft.UI.Xaml", "Microsoft.UI.Xaml.Media",
        "Microsoft.UI.Xaml.Media.Animation", "Microsoft.UI.Xaml.Media.Imaging", "Microsoft.UI.Xaml.Shapes", "Microsoft.UI.Xaml.Documents",
        "Microsoft.UI.Xaml.Controls.Primitives", "Microsoft.UI.Xaml.Navigation", "Microsoft.UI.Xaml.Input", "Windows.UI"];

    [Fact]
    public void ShippedMarkupLoadsAsTheCompilerWouldShipIt()
    {
        var faults = new List<string>();
        var files = ContentXamlFiles().ToList();
        // Stops the loop from passing vacuously if the Content globs match nothing.
        Assert.Contains(files, f => f.EndsWith("MainWindow.xaml", StringComparison.Ordinal));
        foreach (var file in files)
        {
            var name = Path.GetRelativePath(Root, file);
            XDocument doc;
            try
            {
                // Line info is kept so CheckElement can report file:line for each fault.
                doc = XDocument.Load(file, LoadOptions.SetLineInfo);
            }
            catch (System.Xml.XmlException e)
            {
                faults.Add($"{name}: does not parse ({e.Message})");
                continue;
            }
            // The space-separated prefixes in mc:Ignorable are mapped to their namespace URIs, and
            // attributes in those namespaces are skipped. A prefix with no declaration maps to
            // null, which matches no attribute namespace.
            var ignorable = ((string?)doc.Root!.Attribute(XName.Get("Ignorable", Compatibility)) ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => doc.Root.GetNamespaceOfPrefix(p)?.NamespaceName).ToHashSet();
            CheckElement(doc.Root, ignorable, name, faults);
        }

        // Each generated part that loads a markup file by an ms-appx URI must find that file under
        // its own project folder, and that file must declare every name the part looks up.
        foreach (var part in Directory.EnumerateFiles(Root, "*.g.cs", SearchOption.AllDirectories).Where(IsSource))
        {
            var code = File.ReadAllText(part);
            var uri = Regex.Match(code, @"ms-appx:///([^""]+\.xaml)");
            if (!uri.Success) continue;
            var markup = Path.Combine(ProjectDir(part), uri.Groups[1].Value);
            if (!File.Exists(markup))
            {
                faults.Add($"{Path.GetRelativePath(Root, part)}: loads {uri.Groups[1].Value}, which is not there");
                continue;
            }
            // Elements without x:Name add null to the set, and no looked-up name equals null.
            var declared = XDocument.Load(markup).Descendants().Select(e => (string?)e.Attribute(XName.Get("Name", XamlLanguage))).ToHashSet();
            // Matches FindName(...) or Find<T>(...) whose argument is either nameof(Ident),
            // captured in group 1, or a string literal, captured in group 2, with whitespace
            // allowed after the parenthesis.
            foreach (Match m in Regex.Matches(code, @"(?:FindName|Find<[^>]*>)\(\s*(?:nameof\((\w+)\)|""(\w+)"")"))
            {
                var looked = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
                if (!declared.Contains(looked))
                    faults.Add($"{Path.GetRelativePath(Root, part)}: looks up x:Name {looked}, which {uri.Groups[1].Value} lacks");
            }
        }

        // All faults are joined into the assertion message so that one failing run lists every
        // problem.
        Assert.True(faults.Count == 0, string.Join(Environment.NewLine, faults));
    }

    /// <summary>
    /// What the client reads from Application.Current.Resources (the dialogs' styles, the web views'
    /// background) is what App.xaml holds.
    /// </summary>
    [Fact]
    public void ResourcesTheCodeReadsAreInAppXaml()
    {
        var app = XDocument.Load(Path.Combine(Root, "005_PrideNo", "src", "App.xaml"));
        var keys = app.Descendants().Select(e => (string?)e.Attribute(XName.Get("Key", XamlLanguage))).ToHashSet();
        // Reads are found in the text: either a quoted key in the brackets, or Type.Field. For
        // Type.Field the field is fetched by reflection from the PrideNo assembly and its constant
        // value used. A type that is not found or a field that is not a constant makes the test
        // throw rather than fail an assertion.
        var read = Directory.EnumerateFiles(Path.Combine(Root, "005_PrideNo", "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"Application\.Current\.Resources\[(?:""([^""]+)""|(\w+)\.(\w+))\]"))
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value
                : (string)typeof(global::PrideNo.App).Assembly.GetType("PrideNo." + m.Groups[2].Value)!.GetField(m.Groups[3].Value)!.GetRawConstantValue()!)
            .Distinct().ToList();
        // Keeps the test from passing when the regex finds no reads at all.
        Assert.NotEmpty(read);
        Assert.All(read, key => Assert.Contains(key, keys));
    }

    /// <summary>
    /// Checks one element and then recurses into its children. Attributes are checked only when the
    /// element resolved to a type; faults are written as file:line: message.
    /// </summary>
    private static void CheckElement(XElement element, HashSet<string?> ignorable, string file, List<string> faults)
    {
        var where = $"{file}:{((System.Xml.IXmlLineInfo)element).LineNumber}";
        Type? type;
        if (element.Name.LocalName.Contains('.'))
        {
            // A property element (Owner.Property): its children are that property's value.
            var parts = element.Name.LocalName.Split('.');
            var owner = Resolve(element.Name.NamespaceName, parts[0]);
            if (owner is null || !HasAttachable(owner, parts[1]))
                faults.Add($"{where}: no property {element.Name.LocalName}");
            // The property element's own attributes are not checked because type is null, but its
            // children are still walked.
            type = null;
        }
        else if (element.Name.NamespaceName == XamlLanguage)
        {
            // Elements in the x: namespace are directives and are not looked up as types.
            type = null;
        }
        else
        {
            type = Resolve(element.Name.NamespaceName, element.Name.LocalName);
            if (type is null)
                faults.Add($"{where}: no type {element.Name}");
        }

        foreach (var attribute in element.Attributes())
        {
            var ns = attribute.Name.NamespaceName;
            // Skipped: xmlns declarations, x: and mc: attributes, ignorable namespaces, and every
            // attribute of an element whose type did not resolve, so an unknown type yields one
            // fault rather than one per attribute.
            if (attribute.IsNamespaceDeclaration || ns is XamlLanguage or Compatibility || ignorable.Contains(ns) || type is null)
                continue;
            var local = attribute.Name.LocalName;
            if (local.Contains('.'))
            {
                var parts = local.Split('.');
                // An unprefixed attached property such as Grid.Row is resolved in the element's
                // default namespace; a prefixed one is resolved in its own namespace.
                var owner = Resolve(ns.Length == 0 ? element.GetDefaultNamespace().NamespaceName : ns, parts[0]);
                if (owner is null || !HasAttachable(owner, parts[1]))
                    faults.Add($"{where}: no attached property {local}");
            }
            else if (type.GetEvents().Any(e => e.Name == local))
            {
                // Events are checked ahead of HasProperty, so an event attribute is reported as an
                // event rather than as a missing property.
                faults.Add($"{where}: event attribute {local} on {type.Name}");
            }
            else if (!HasProperty(type, local))
            {
                faults.Add($"{where}: {type.Name} has no property {local}");
            }
        }

        foreach (var child in element.Elements())
            CheckElement(child, ignorable, file, faults);
    }

    /// <summary>
    /// FlattenHierarchy makes public static properties declared on base types count as well as
    /// instance ones.
    /// </summary>
    private static bool HasProperty(Type type, string name) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy).Any(p => p.Name == name);

    // Owner.Property: a property of the owner, or an attached one (its static Get method).
    private static bool HasAttachable(Type owner, string name) =>
        HasProperty(owner, name) || owner.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static) is not null;

    /// <summary>
    /// Returns null for an unknown simple name, or for a namespace that is neither the presentation
    /// one nor a using: mapping. For using:PrideNo.Views, ns[6..] strips the six-character prefix,
    /// and the candidate whose Namespace is exactly PrideNo.Views is taken.
    /// </summary>
    private static Type? Resolve(string ns, string name)
    {
        if (!ByName.TryGetValue(name, out var candidates)) return null;
        if (ns == Presentation)
            return PresentationNamespaces.Select(n => candidates.FirstOrDefault(t => t.Namespace == n)).FirstOrDefault(t => t is not null);
        return ns.StartsWith("using:", StringComparison.Ordinal) ? candidates.FirstOrDefault(t => t.Namespace == ns[6..]) : null;
    }

    /// <summary>The .xaml files each part's project ships as Content (its Include globs).</summary>
    private static IEnumerable<string> ContentXamlFiles()
    {
        // Projects under obj, bin or tests folders are skipped.
        foreach (var project in Directory.EnumerateFiles(Root, "*.csproj", SearchOption.AllDirectories).Where(IsSource))
        {
            var dir = Path.GetDirectoryName(project)!;
            foreach (var include in XDocument.Load(project).Descendants("Content").Select(c => (string?)c.Attribute("Include")))
            {
                // Only Content items ending in .xaml count. The text before the first * is the
                // folder and the file-name part is the search pattern: for Views\**\*.xaml the
                // folder is Views\ and the pattern *.xaml, searched recursively because of the **.
                if (include is null || !include.EndsWith(".xaml", StringComparison.Ordinal)) continue;
                var recursive = include.Contains("**");
                var folder = Path.Combine(dir, include[..include.IndexOf('*')]);
                foreach (var file in Directory.EnumerateFiles(folder, Path.GetFileName(include),
                             recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                    yield return file;
            }
        }
    }

    /// <summary>
    /// Matches whole separator-bounded segments, so a folder whose name merely contains bin, obj or
    /// tests is not excluded.
    /// </summary>
    private static bool IsSource(string path) =>
        !path.Contains($"{Path.DirectorySeparatorChar}obj{Path.DirectorySeparatorChar}") && !path.Contains($"{Path.DirectorySeparatorChar}bin{Path.DirectorySeparatorChar}")
        && !path.Contains($"{Path.DirectorySeparatorChar}tests{Path.DirectorySeparatorChar}");

    /// <summary>
    /// Climbs from the part's folder to the first folder that holds a .csproj; ms-appx paths are
    /// taken relative to that project folder.
    /// </summary>
    private static string ProjectDir(string file)
    {
        var dir = Path.GetDirectoryName(file)!;
        while (!Directory.EnumerateFiles(dir, "*.csproj").Any()) dir = Path.GetDirectoryName(dir)!;
        return dir;
    }

    /// <summary>
    /// Climbs from the test output folder to the folder that holds Client.sln.
    /// </summary>
    private static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Client.sln"))) dir = Path.GetDirectoryName(dir)!;
        return dir;
    }

    private static Assembly? TryLoad(AssemblyName name)
    {
        // Referenced assemblies that cannot be loaded here become null and are filtered out before
        // types are collected. Types that fail to load are dropped by the
        // ReflectionTypeLoadException fallback in Types.
        try { return Assembly.Load(name); } catch (Exception) { return null; }
    }
}
