namespace GarneVio.Client.Shared.SystemCore
{
	/// <summary>Константы обращений к реестру</summary>
	public class RegistryConstants
	{
		/// <summary>Автозапуск программ</summary>
		public const string RunPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

		/// <summary>Автозапуск программ</summary>
		public const string RunOncePath = @"Software\Microsoft\Windows\CurrentVersion\RunOnceEx";

		/// <summary>Менеджер учетных записей Outlook Express</summary>
		public const string InternetAcountManager = @"Software\Microsoft\";

		/// <summary>Альбом Outlook Express</summary>
		public const string Identities = "Identities";

		/// <summary>Почтовый клиент по умолчанию</summary>
		public const string MailTo = @"mailto\shell\open\command";

		/// <summary>Корневой ключ реестра</summary>
		public const string OutlookRoot = @"Software\Microsoft\";

		/// <summary>Корневой ключ реестра</summary>
		public const string OutlookMailClients = @"software\Clients\Mail\";
	} 
}
