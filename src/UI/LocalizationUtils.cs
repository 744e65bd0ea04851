using UnityEngine;

namespace DALTETEC.UI
{
	/// <summary>
	/// Needs a LocalizationsManager on the same object.
	/// </summary>
	public class LocalizationUtils : MonoBehaviour
	{
		public void AddTranslationText(UITextField field, string key)
		{
			field.text = GetComponent<LocalizationsManager>().replaceText(key);
		}
	}
}
