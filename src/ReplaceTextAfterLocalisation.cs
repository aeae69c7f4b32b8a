/*
 * Replaces every occurrence of ReplaceText with ReplaceWith in the sibling Text once
 * OnTextLocalised is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ReplaceTextAfterLocalisation : MonoBehaviour {

	public enum TextPosition
	{
		AfterText,
		BeforeText
	};

	private UnityEngine.UI.Text text;
	public string ReplaceText = string.Empty;
	public string ReplaceWith = string.Empty; 

	void OnEnable(){		
		GetText();		
	}

	void GetText(){
		text = GetComponent<UnityEngine.UI.Text>();	
	}

	public void OnTextLocalised(){
		StartCoroutine("AddText");
	}

	IEnumerator AddText(){
		
		// Waiting until the end of the frame lets other writes to the text made this frame land
		// before the replacement.
		yield return new WaitForEndOfFrame();
			
		if(!text){
			GetText();
		}
		
		string t = text.text;
		t = t.Replace(ReplaceText, ReplaceWith);
		text.text = t;
			
	}
}
