using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace IISAutoDeployment.Properties
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
	internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		private static global::IISAutoDeployment.Properties.Settings defaultInstance = (global::IISAutoDeployment.Properties.Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new global::IISAutoDeployment.Properties.Settings());

		public static global::IISAutoDeployment.Properties.Settings Default
		{
			get
			{
				return global::IISAutoDeployment.Properties.Settings.defaultInstance;
			}
		}
	}
}
