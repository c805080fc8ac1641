/*
 * Exposes application settings through one shared instance wrapped by SettingsBase.Synchronized,
 * so reads from several threads are serialized. The only setting is an application-scoped,
 * read-only string whose default text limits the free edition to four firearms.
 */
using System.Configuration;

namespace FIRE.Properties
{
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
	internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		#region static

		/// <summary>
		/// Created once when the class is first used, and Default always hands back this same
		/// synchronized object.
		/// </summary>
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new FIRE.Properties.Settings())));

		public static Settings Default
		{
			get
			{
				return defaultInstance;
			}
		}

		#endregion

		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("F.I.R.E. - Free Edition supports a maximum of four (4) firearms. If you need support for more than 4 firearms, you will need to upgrade to the F.I.R.E. Small Collector Edition or the Professional Edition.")]
		public string Setting
		{
			get
			{
				return ((string)(this["Setting"]));
			}
		}
	}
}
