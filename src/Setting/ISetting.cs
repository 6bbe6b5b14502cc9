/*
 * Settings contract with a file path, cloning, copying from another instance and local saving.
 */
namespace Fenrivel.Setting
{
	public interface ISetting<T>
	{
		string m_filePath
		{
			get;
		}

		T Clone();

		void CopySetting(T other);

		void SaveSettingToLocalStorage();
	}
}
