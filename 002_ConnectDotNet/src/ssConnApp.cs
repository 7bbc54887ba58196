/*
 * Exposes one static ssConnectApplication field, null until some code assigns it.
 */
namespace Connect_DotNet {
	public static class ssConnApp {
		public static ssConnectApplication oApp;
	}
}
