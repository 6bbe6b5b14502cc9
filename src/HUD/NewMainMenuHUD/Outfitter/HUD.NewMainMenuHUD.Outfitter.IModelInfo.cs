/*
 * A read-only contract reporting the current model type and model category.
 */
namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	public interface IModelInfo
	{
		Fenrivel.Customization.EModelType m_currentModelType{ get; }

		Fenrivel.Customization.EModelCategory m_currentModelCategory{ get; }
	}
}
