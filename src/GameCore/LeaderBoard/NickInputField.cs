/*
 * Wraps the nickname InputField, mirroring its text in value and capping it at maxChars. Start
 * hooks the field's change, end-edit and per-character validation events. When editing ends, the
 * validator object gets a Validate message carrying this component. SetVal writes a value from
 * code, truncating it and clearing the caution state.
 */
using UnityEngine.UI;
using UnityEngine;

namespace GameCore.LeaderBoard
{
	public class NickInputField : MonoBehaviour
	{
		public InputField inpField;
		public int maxChars = 10;
		public Text lblCaution;
		public string value;
		public GameObject validator;

		bool tooLongVal;

		void Start()
		{
			if (lblCaution) {
				lblCaution.text = "Не более " + maxChars + " символов";
				lblCaution.gameObject.SetActive(false);
			}
			if (inpField) {
				inpField.onValueChanged.AddListener(a => ValueChanged());
				inpField.onEndEdit.AddListener(a => EndEdit());
				inpField.onValidateInput += Validate;
				inpField.characterLimit = maxChars + 1;
			}
		}

		public void ActivateInput()
		{
			inpField.text = string.Empty;
			inpField.textComponent.text = string.Empty;
			inpField.ActivateInputField();
		}

		public void ValueChanged()
		{
			inpField.textComponent.gameObject.SetActive(true);
			if (lblCaution)
				lblCaution.gameObject.SetActive(false);
			tooLongVal = false;
			value = inpField.text;
		}
		char Validate(string text, int index, char ch)
		{
			// Returning '\0' drops the character. At maxChars length the text label hides and the
			// caution shows, e.g. with maxChars 10 an 11th character is refused.
			if (text.Length >= maxChars) {
				inpField.textComponent.gameObject.SetActive(false);
				if (lblCaution)
					lblCaution.gameObject.SetActive(true);
				tooLongVal = true;
				return '\0';
			}
			return ch;
		}

		public void EndEdit()
		{
			Debug.Log("End edit " + tooLongVal + " " + value);
			if (validator != null)
				validator.SendMessage("Validate", this, SendMessageOptions.DontRequireReceiver);
		}

		public void SetVal(string v)
		{
			// Longer values are cut to maxChars, e.g. a 12-character name with maxChars 10 keeps
			// its first 10 characters.
			if (v.Length > maxChars)
				value = v.Substring(0, maxChars);
			else
				value = v;
			if (inpField) {
				inpField.text = value;
				inpField.textComponent.text = value;
				inpField.caretPosition = value.Length;
			}
			tooLongVal = false;
			inpField.textComponent.gameObject.SetActive(true);
			if (lblCaution)
				lblCaution.gameObject.SetActive(false);
		}
	}
}
