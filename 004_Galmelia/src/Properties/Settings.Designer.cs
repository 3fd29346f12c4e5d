using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

namespace Galmelia.Properties
{
	[CompilerGenerated]
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		public static Settings Default
		{
			get
			{
				return defaultInstance;
			}
		}

		[DebuggerNonUserCode]
		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[DefaultSettingValue("http://engine-host.example/EngineService/EngineService.asmx")]
		[ApplicationScopedSetting]
		public string Galmelia_IvatEngineService_EngineService
		{
			get
			{
				return (string)this["Galmelia_IvatEngineService_EngineService"];
			}
		}

		[ApplicationScopedSetting]
		[DefaultSettingValue("http://ec.europa.eu/taxation_customs/vies/services/checkVatService")]
		[DebuggerNonUserCode]
		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		public string Galmelia_ViesSoap_checkVatService
		{
			get
			{
				return (string)this["Galmelia_ViesSoap_checkVatService"];
			}
		}

		private static Settings defaultInstance = ((Settings)(ApplicationSettingsBase.Synchronized(new Settings())));
	}
}
