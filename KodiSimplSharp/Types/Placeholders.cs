// Stand-ins: these namespaces are imported by the menus but hold no type the project uses; each
// gets an internal placeholder so that it exists in the built assembly.
namespace KodiSimplSharp.Input { internal static class Placeholder { } }
namespace KodiSimplSharp.Item.Details { internal static class Placeholder { } }
namespace KodiSimplSharp.Media.Details { internal static class Placeholder { } }
namespace KodiSimplSharp.MediaPlayer.Data { internal static class Placeholder { } }
namespace KodiSimplSharp.MediaPlayer.Attributes { internal static class Placeholder { } }
namespace KodiSimplSharp.PVR.Enum { internal static class Placeholder { } }
namespace KodiSimplSharp.Methods.Input { internal static class Placeholder { } }
