using System;
using System.Configuration;
using System.Windows.Forms;
using System.Diagnostics;

namespace NorlaLio.Properties
{
	[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
	internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase {
		
		private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
		
		public static Settings Default {
			get {
				return defaultInstance;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("http://ec.europa.eu/taxation_customs/vies/services/checkVatService")]
		public string NorlaLio_eu_europa_ec_checkVatService {
			get {
				return ((string)(this["NorlaLio_eu_europa_ec_checkVatService"]));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("https://www.googleapis.com/calendar/v3/")]
		public string GoogleCalendarApiUrl {
			get {
				return ((string)(this["GoogleCalendarApiUrl"]));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("virgo.renralin.com")]
		public string RenraLinServerAlias {
			get {
				return ((string)(this["RenraLinServerAlias"]));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("443")]
		public int RenraLinHttpsPort {
			get {
				return ((int)(this["RenraLinHttpsPort"]));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string RenraLinAdditionalCertificatePath {
			get {
				return ((string)(this["RenraLinAdditionalCertificatePath"]));
			}
		}
	}
}
