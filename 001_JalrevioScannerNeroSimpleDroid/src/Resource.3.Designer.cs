#pragma warning disable 1591

namespace Jalrevio.Scanner.NeroSimple.Droid {
	
	
	public partial class Resource {
		public partial class Layout {
			
			// aapt resource value: 0x7F0C0050
			public const int Tabbar = 2131492944;
			
			// aapt resource value: 0x7F0C0051
			public const int Toolbar = 2131492945;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
	}
}
#pragma warning restore 1591
