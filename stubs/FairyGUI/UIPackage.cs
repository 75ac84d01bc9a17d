// Stands in for FairyGUI's UIPackage and UIObjectFactory. A package is a folder
// StreamingAssets/UI/<name>/ in the editor's XML format: package.xml lists the resources
// (<packageDescription><resources><component id name path/>...), and each component is an XML file with
// <controller>, <displayList> (text, loader, image, component children) and <transition> elements.
// A component whose URL "ui://Package/Component" has an extension type becomes that type; otherwise its
// extention attribute picks GButton, GProgressBar or GComponent.
// Leaves out: the binary .bytes format, asset bundles and Resources loading, atlases, images, sounds, fonts,
// rich and input text, branches, variants, dependencies (components of other packages), async creation, pools,
// loader extensions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    public class UIPackage
    {
        private class PackageItem
        {
            public string name, file;
            public XML xml;
        }

        private static readonly List<UIPackage> _packages = new List<UIPackage>();

        // The package's components by id.
        private readonly Dictionary<string, PackageItem> _items = new Dictionary<string, PackageItem>();

        private UIPackage(string packageName, string folder)
        {
            name = packageName;
            XML resources = XML.Load(Path.Combine(folder, "package.xml")).GetNode("resources");
            foreach (XML res in resources?.Elements("component") ?? new XML[0])
            {
                string fileName = res.GetAttribute("name", string.Empty);
                _items[res.GetAttribute("id", fileName)] = new PackageItem
                {
                    name = Path.GetFileNameWithoutExtension(fileName),
                    file = Path.Combine(folder, res.GetAttribute("path", string.Empty).Trim('/'), fileName),
                };
            }
        }

        public string name { get; private set; }

        /// <summary>
        /// Loads the package in StreamingAssets/UI/name once; adding it again returns the loaded one.
        /// </summary>
        public static UIPackage AddPackage(string packageName)
        {
            Stage.EnsureEngine();
            UIPackage pkg = GetByName(packageName);
            if (pkg == null)
            {
                string folder = Path.Combine(Application.streamingAssetsPath, "UI", packageName);
                if (!File.Exists(Path.Combine(folder, "package.xml")))
                {
                    throw new Exception("FairyGUI: Cannot load ui package in '" + folder + "'");
                }
                _packages.Add(pkg = new UIPackage(packageName, folder));
            }
            return pkg;
        }

        private static UIPackage GetByName(string packageName) => _packages.Find(p => p.name == packageName);

        internal static void RemoveAllPackages() => _packages.Clear();

        /// <summary>
        /// A new object of the component resName of a loaded package; null (with an error logged) when
        /// the package or the component is unknown.
        /// </summary>
        public static GObject CreateObject(string pkgName, string resName)
        {
            UIPackage pkg = GetByName(pkgName);
            PackageItem item = pkg?._items.Values.FirstOrDefault(i => i.name == resName);
            if (item == null)
            {
                Debug.LogError("FairyGUI: resource not found - " + pkgName + "/" + resName);
            }
            return item == null ? null : pkg.CreateObject(item);
        }

        private GObject CreateObject(PackageItem item)
        {
            item.xml ??= XML.Load(item.file);
            GComponent com = UIObjectFactory.NewObject("ui://" + name + "/" + item.name, item.xml.GetAttribute("extention"));
            com.package = this;
            com.name = item.name;
            com.ConstructFromXML(item.xml);
            return com;
        }

        // A child of a displayList element; a component child names its component's id in src.
        internal GObject CreateChild(XML element)
        {
            switch (element.name)
            {
                case "text":
                    return new GTextField();
                case "loader":
                    return new GLoader();
                case "image":
                    return new GImage();
                default:
                    return CreateObject(_items[element.GetAttribute("src")]);
            }
        }
    }

    public static class UIObjectFactory
    {
        private static readonly Dictionary<string, Type> _extensions = new Dictionary<string, Type>();

        /// <summary>
        /// Components at url ("ui://Package/Component") are created as type, a GComponent subclass with a
        /// parameterless constructor.
        /// </summary>
        public static void SetPackageItemExtension(string url, Type type) => _extensions[url] = type;

        internal static GComponent NewObject(string url, string extention)
        {
            if (_extensions.TryGetValue(url, out Type type))
            {
                return (GComponent)Activator.CreateInstance(type);
            }
            return extention == "Button" ? new GButton() : extention == "ProgressBar" ? new GProgressBar() : new GComponent();
        }
    }
}
