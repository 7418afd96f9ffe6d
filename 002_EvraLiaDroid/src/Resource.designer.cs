#pragma warning disable 1591

namespace EvraLia.Droid {
	
	
	public partial class Resource {
		
		public partial class Drawable {

			// aapt resource value: 0x7f070000
			public const int appicon = 2131165184;
		}

		public partial class Id {

			// aapt resource value: 0x7f08010b
			public const int sliding_tabs = 2131231243;

			// aapt resource value: 0x7f08010c
			public const int toolbar = 2131231244;
		}

		public partial class Layout {

			// aapt resource value: 0x7f0b0000
			public const int Tabbar = 2131427328;

			// aapt resource value: 0x7f0b0001
			public const int Toolbar = 2131427329;
		}

		public partial class String {

			// aapt resource value: 0x7f100000
			public const int app_name = 2131755008;
		}

		public partial class Style {

			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
