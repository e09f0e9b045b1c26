/// <summary>
/// Build settings of the project. The values here are placeholders, not the product's secrets.
/// </summary>
public static class ProjectSetting
{
	public static string Project_EnCrypt_Key = "ENCRYPT_KEY_PLACEHOLDER";
	public static string Project_EnCrypt_IV = "ENCRYPT_IV_PLACEHOLDER";
	public static string BundleVersion = "1.0.0";
	public static string FacebookId = "FACEBOOK_ID_PLACEHOLDER";
}
