/*
 * Keeps an InputField's text uppercase by rewriting it with the SALang culture on every change,
 * listening only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputForceUppercase : MonoBehaviour
{
	private InputField _inputField;

	void Awake()
	{
		_inputField = GetComponent<InputField>();
	}

	void OnEnable()
	{
		_inputField.onValueChanged.AddListener(OnValueChanged);
	}

	void OnDisable()
	{
		_inputField.onValueChanged.RemoveListener(OnValueChanged);
	}

	void OnValueChanged (string value)
	{
		_inputField.text = value.ToUpper(SALang.Culture);
	}
}
