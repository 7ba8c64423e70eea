namespace Plugin.Sdk
{
	/// <summary>
	/// Общие константы плагина, регистрируемые точкой входа
	/// </summary>
	public class GeneralConstantsService
	{
	}
}
