using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Zentavio.SQL.Properties
{
	[CompilerGenerated]
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Gets the default settings instance for this class.
		/// </summary>
		[ComVisible(false)]
		public static Settings Default
		{
			[ComVisible(false)]
			get
			{
				return defaultInstance;
			}
		}

		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());
	}
}
