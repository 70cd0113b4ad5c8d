using System.Resources;
using System.Reflection;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.CodeDom.Compiler;

[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class ImageResources
{
    private static ResourceManager resourceManager;

    private static CultureInfo culture;

    internal ImageResources()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new ResourceManager(ResourceStrings.Get(1103521806), typeof(ImageResources).Assembly);
        }
        return resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return culture;
    }

    internal static void SetCulture(CultureInfo value)
    {
        culture = value;
    }

    internal static Bitmap GetBitmap()
    {
        return (Bitmap)GetResourceManager().GetObject(ResourceStrings.Get(1103521843), culture);
    }
}
