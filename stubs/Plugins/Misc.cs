// Stand-in for the namespaces that src imports without using a member: AssetsShared
// (MainScreenProfileController.cs), TablesAPI (TableButton.cs), JsonParser (ChatTemplate.cs),
// PlaynomicsPlugin (Networking/Client.cs, whose ConcurrentQueue is CALVENEX.Networking's own).
// Each holds one empty marker so that the using directive resolves (see README).

namespace AssetsShared {
	public static class AssetsSharedInfo { }
}

namespace TablesAPI {
	public static class TablesApiInfo { }
}

namespace JsonParser {
	public static class JsonParserInfo { }
}

namespace PlaynomicsPlugin {
	public static class PlaynomicsPluginInfo { }
}
