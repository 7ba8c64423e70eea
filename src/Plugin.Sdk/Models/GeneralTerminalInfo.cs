namespace Plugin.Sdk.Models
{
	/// <summary>
	/// Сведения о терминале iikoFront
	/// </summary>
	public class GeneralTerminalInfo
	{
		/// <summary>
		/// Папка конфигураций плагина
		/// </summary>
		public string ConfigsDirectory { get; set; }
	}
}
