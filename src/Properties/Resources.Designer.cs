using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace IISAutoDeployment.Properties
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(global::IISAutoDeployment.Properties.Resources.resourceMan, null))
				{
					global::System.Resources.ResourceManager resourceManager = new global::System.Resources.ResourceManager("IISAutoDeployment.Properties.Resources", typeof(global::IISAutoDeployment.Properties.Resources).Assembly);
					global::IISAutoDeployment.Properties.Resources.resourceMan = resourceManager;
				}
				return global::IISAutoDeployment.Properties.Resources.resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return global::IISAutoDeployment.Properties.Resources.resourceCulture;
			}
			set
			{
				global::IISAutoDeployment.Properties.Resources.resourceCulture = value;
			}
		}

		internal static string Startup_HandleException_Startup_HandleException_An_unhandled_expection_occured_and_has_been_logged_
		{
			get
			{
				return global::IISAutoDeployment.Properties.Resources.ResourceManager.GetString("Startup_HandleException_Startup_HandleException_An_unhandled_expection_occured_" + "and_has_been_logged_", global::IISAutoDeployment.Properties.Resources.resourceCulture);
			}
		}

		internal static string Startup_HandleException_Startup_HandleException_Application_Error
		{
			get
			{
				return global::IISAutoDeployment.Properties.Resources.ResourceManager.GetString("Startup_HandleException_Startup_HandleException_Application_Error", global::IISAutoDeployment.Properties.Resources.resourceCulture);
			}
		}
	}
}
