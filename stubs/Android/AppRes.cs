// The device's resources: the app's Resource ids by reflection, and its layout, menu, values and drawable files read at run time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
    static class AppRes
    {
        internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        static readonly Dictionary<string, int> Ids = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        static readonly Dictionary<string, string[]> Arrays = new Dictionary<string, string[]>();
        static Type[] _views;
        internal static string AppDir, Dir;

        internal static void Load(Assembly app)
        {
            var resource = app.GetTypes().First(t => t.Name == "Resource" && !t.IsNested);
            foreach (var kind in resource.GetNestedTypes())
                foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    var id = (int)f.GetRawConstantValue();
                    Names[id] = f.Name;
                    Ids[kind.Name + "/" + f.Name] = id;
                }
            Names[Android.Resource.Id.Home] = "home";
            AppDir = Path.GetDirectoryName(app.Location);
            Dir = Path.Combine(AppDir, "Resources");
            foreach (var file in Directory.GetDirectories(Dir, "values*").SelectMany(d => Directory.GetFiles(d, "*.xml")))
                foreach (var e in XElement.Load(file).Elements())
                {
                    if (e.Name.LocalName.EndsWith("array"))
                        Arrays[(string)e.Attribute("name")] = e.Elements("item").Select(i => Text(i.Value)).ToArray();
                    else
                        Values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = Unescape(e.Value);
                }
            _views = app.GetTypes().Concat(typeof(View).Assembly.GetTypes())
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(View).IsAssignableFrom(t)).ToArray();
        }

        internal static string Name(int id) => Names.TryGetValue(id, out var n) ? n : null;
        internal static string String(int id) => Value("string", id);
        internal static int Color(int id) => unchecked((int)Convert.ToUInt32(Value("color", id).TrimStart('#').PadLeft(8, 'F'), 16));
        internal static string[] Array(int id) => Arrays.TryGetValue(Name(id) ?? "", out var a) ? a : throw NotFound("array", id);

        static string Value(string kind, int id) =>
            Values.TryGetValue(kind + "/" + Name(id), out var v) ? Text(v) : throw NotFound(kind, id);

        static Exception NotFound(string kind, int id) => new Resources.NotFoundException($"{kind} resource ID #0x{id:x} ({Name(id)})");

        internal static string Text(string s)
        {
            if (s == null || !s.StartsWith("@") || !s.Contains('/'))
                return s;
            var key = s.TrimStart('@', '+');
            return Values.TryGetValue(key, out var v) ? Text(v) : throw new Resources.NotFoundException(s);
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length > 1 && s[0] == '"' && s[^1] == '"')
                s = s[1..^1];
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        internal static string File(string kind, int id)
        {
            var name = Name(id);
            // Any folder whose name starts with the kind, qualified or not, is searched, and the
            // first matching file wins; Android picks the qualified folder that fits the device
            // configuration.
            return Directory.GetDirectories(Dir, kind + "*").SelectMany(Directory.GetFiles)
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                ?? throw NotFound(kind, id);
        }

        static int Id(string reference) => Ids["id/" + reference.Substring(reference.IndexOf('/') + 1)];

        internal static View Inflate(Context context, int layout) => Build(XElement.Load(File("layout", layout)), context);

        // One layout element: its view type by name (a class of the app or of the stand-in) and its plain attributes.
        static View Build(XElement e, Context context)
        {
            var type = ViewType(e.Name.LocalName);
            // Null is passed for the attribute set, and a view without the two-argument
            // constructor is built with its one-argument one; Android's inflater passes the
            // element's attributes and needs the two-argument constructor.
            var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) is ConstructorInfo c
                ? c.Invoke(new object[] { context, null })
                : Activator.CreateInstance(type, context));
            // Only the attributes listed below are applied, and all others, such as sizes, margins
            // and styles, are skipped; Android applies every attribute of the element.
            foreach (var a in e.Attributes().Where(a => a.Name.Namespace == A))
                switch (a.Name.LocalName)
                {
                    case "id": view.Id = Id(a.Value); break;
                    case "text": ((TextView)view).Text = Text(a.Value); break;
                    case "visibility": view.Visibility = a.Value == "gone" ? ViewStates.Gone : a.Value == "invisible" ? ViewStates.Invisible : ViewStates.Visible; break;
                    case "checked": ((CompoundButton)view).Checked = a.Value == "true"; break;
                    case "enabled": view.Enabled = a.Value != "false"; break;
                    case "layout_gravity": view.Gravity = a.Value; break;
                }
            foreach (var child in e.Elements())
                ((ViewGroup)view).AddView(Build(child, context));
            return view;
        }

        static Type ViewType(string name) =>
            _views.FirstOrDefault(t => t.FullName.Equals(name, StringComparison.OrdinalIgnoreCase))
            ?? _views.FirstOrDefault(t => t.Name == name.Substring(name.LastIndexOf('.') + 1))
            ?? throw new Java.Lang.RuntimeException("Error inflating class " + name);

        internal static List<MenuItem> Menu(int id) =>
            XElement.Load(File("menu", id)).Elements("item").Select(i => new MenuItem
            {
                ItemId = Id((string)i.Attribute(A + "id")),
                Title = Text((string)i.Attribute(A + "title")),
                Visible = (string)i.Attribute(A + "visible") != "false"
            }).ToList();
    }
}
