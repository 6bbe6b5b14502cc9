/*
 * Creates empty customization data of the matching class: male and female model types get
 * CharacterSerializeInfo, and every other type gets the base CustomSerializeInfo.
 */
namespace Fenrivel.Customization
{
	public class CustomSerializeInfoFactory
	{
		public static CustomSerializeInfo CreateEmptySerializeInfo(string characterName, EModelType modelType)
		{
            if (modelType == EModelType.MALE || modelType == EModelType.FEMALE)
            {
                return new CharacterSerializeInfo(characterName, modelType);
            }
            else
            {
                return new CustomSerializeInfo(characterName, modelType);
            }
		}
		
		/// <summary>
		/// A bike category maps to the BIKE type and a humanoid category starts as MALE. Any other
		/// category returns null.
		/// </summary>
		public static CustomSerializeInfo CreateEmptySerializeInfo(string characterName, EModelCategory modelCategory)
		{
			if (modelCategory == EModelCategory.BIKE)
			{
				return CreateEmptySerializeInfo(characterName, EModelType.BIKE);
			}
			else if (modelCategory == EModelCategory.HUMANOID)
			{
                return CreateEmptySerializeInfo(characterName, EModelType.MALE);
			}
            else
            {
                return null;
            }
		}
	}
}
