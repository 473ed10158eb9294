// Stand-in for vendor namespaces imported but unused (Boomlagoon.JSON, DragonBones, DK, DigitalOpus.MB.Core, PathologicalGames, TeamUtility.IO, Prime31, TapticPlugin, SA.iOS.GameKit, SA.Analytics.Google): one empty marker type each.
// Game files import these namespaces and use nothing from them. A C# namespace exists only when a type is declared in it, so each gets
// one internal empty marker class, which keeps their `using` directives compiling.

namespace Boomlagoon.JSON
{
	internal static class ImportedNamespaceMarker
	{
	}
}

namespace DragonBones
{
	internal static class ImportedNamespaceMarker
	{
	}
}

namespace DK
{
	internal static class ImportedNamespaceMarker
	{
	}
}

namespace DigitalOpus.MB.Core
{
	internal static class ImportedNamespaceMarker
	{
	}
}

namespace PathologicalGames
{
	internal static class ImportedNamespaceMarker
	{
	}
}

namespace TeamUtility.IO
{
	internal static class ImportedNamespaceMarker
	{
	}
}

namespace Prime31
{
	internal static class ImportedNamespaceMarker
	{
	}
}

namespace TapticPlugin
{
	internal static class ImportedNamespaceMarker
	{
	}
}

namespace SA.iOS.GameKit
{
	internal static class ImportedNamespaceMarker
	{
	}
}

namespace SA.Analytics.Google
{
	internal static class ImportedNamespaceMarker
	{
	}
}
