/*
 * Loads a localisation table from a text asset into a dictionary keyed by text id, holding one
 * array of lines per language for each id, and serves lines and fonts for the selected language
 * through static methods. Awake registers the component as the shared instance and parses the
 * table, so lookups only work after it has run; without an instance the static helpers fall back
 * to English or null. Records are separated by '@', fields by unquoted commas, and lines within a
 * field by newlines. The chosen language can be stored through GameConfig.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class DialogueManager : MonoBehaviour {
	/// <summary>
	/// Declaration order is the column order of the table and the index into the font arrays;
	/// NoOfLanguages counts the entries and sizes each per-language array.
	/// </summary>
	public enum Language {
		English,
		EnglishAsia,
		French,
		German,
		Spanish,
		Portuguese,
		Russian,
		Japanese,
		Korean,
		Chinese,
		Chinese_Simplified,
		NoOfLanguages
	};

	public TextAsset     csvFile;
	public Language      currentLanguage;
	/// <summary>
	/// Both font arrays are indexed by the Language value, so they need an entry for every language
	/// that can be selected.
	/// </summary>
	public TMP_FontAsset[] fonts;
	public TMP_FontAsset[] bossFonts;
	
	public static DialogueManager instance;

	public static TMP_FontAsset GetCurrentFont() {
		if( instance == null ) return null;
		return instance.fonts[ (int)instance.currentLanguage ];
	}

	public static TMP_FontAsset GetCurrentBossFont() {
		if( instance == null ) return null;
		// A missing boss font for the language falls back to the ordinary font.
		if( instance.bossFonts[ (int)instance.currentLanguage ] == null ) return instance.fonts[ (int)instance.currentLanguage ];
		return instance.bossFonts[ (int)instance.currentLanguage ];
	}

	public static Language GetCurrentLanguage() {
		if( instance == null ) return Language.English;
		return instance.currentLanguage;
	}

	public static bool IsLatin() {
		// The first six languages, English through Portuguese, count as Latin script; Russian and
		// everything after it do not.
		return (int)GetCurrentLanguage() < 6;
	}

	/// <summary>
	/// Sets the live language when an instance exists and, unless save is false, stores its enum
	/// name so GetLanguageFromString can read it back.
	/// </summary>
	public static void SetLanguage( Language lang, bool save = true ) 
	{
		Debug.Log( "SET LANG: " + lang );
		if( instance ) instance.currentLanguage = lang;
		if( save ) GameConfig.SetLanguage( lang.ToString() );
	}
	
	/// <summary>
	/// Applies a stored name without storing it again.
	/// </summary>
	public static void SetLanguage( string lang ) 
	{
		Debug.Log( "Load Language: " + lang );
		SetLanguage( GetLanguageFromString( lang ), false );
	}

	public static Language GetLanguageFromString( string lang ) {
		switch( lang ) {
			case "English": return Language.English;
			case "EnglishAsia": return Language.EnglishAsia;
			case "French": return Language.French;
			case "German": return Language.German;
			case "Spanish": return Language.Spanish;
			case "Portuguese": return Language.Portuguese;
			case "Russian": return Language.Russian;
			case "Japanese": return Language.Japanese;
			case "Korean": return Language.Korean;
			case "Chinese": return Language.Chinese;
			case "Chinese_Simplified": return Language.Chinese_Simplified;
		}
		// Unrecognised names, including null, fall back to English.
		return Language.English;
	}

	private Dictionary<string, SpeechData> speechChains = new Dictionary<string, SpeechData>();
	private List<char> chineseChars = new List<char>(); 

	class SpeechData 
	{
		public class SpeechBlock {
			public string[] lines;

			public void Print() {
				for( int i = 0; i < lines.Length; ++i ) {
					Debug.Log( lines[i] );
				}
			}
		};

		public string next_id;
		/// <summary>
		/// One block per language, filled by column position; a language with no column keeps a
		/// null block.
		/// </summary>
		public SpeechBlock[] block = new SpeechBlock[ (int)Language.NoOfLanguages ];

		public void AddLines( string[] lines, int index ) {
			block[index] = new SpeechBlock();
			block[index].lines = new string[lines.Length];
			
			for( int i = 0; i < lines.Length; ++i ) {
				block[index].lines[i] = lines[i].Trim('\"');
			}
		}
	};

	public void Awake() {
		// Registered before parsing; a later Awake on another manager replaces this instance.
		instance = this;
		PopulateTable();
	}

	private void OnDestroy() {
		// Clears the static reference only if it still points here, so destroying a replaced
		// manager leaves the newer one registered.
		if( instance == this ) instance = null;
	}

	public static string[] GetLines( string id ) {
		SpeechData speechData;
		
		// An unknown id, or no instance, throws inside the try and yields null, the same result as
		// missing text.
		try {
			speechData = instance.speechChains[id];
		} catch {
			return null;
		}

		if( speechData != null ) {
			return speechData.block[(int)instance.currentLanguage] != null ? speechData.block[(int)instance.currentLanguage].lines : null;
		}

		Debug.Log( "Couldnt find speech chain: " + id );
		return null;
	}

	public void PopulateTable() {
		SplitCSV( csvFile.text );
	}

	void parseChinese( string[] line ) {
		for( int j = 0; j < line.Length; ++j ) {
			for( int i = 0; i < line[j].Length; ++i ) {
				if( !chineseChars.Contains( line[j][i] ) )
				{
					chineseChars.Add( line[j][i] );
				}
			}
		}
	}
	
	void addSpeechData( string[] line ) {
		// Records with an empty id are skipped.
		if( line[0] == null || line[0] == "" ) return;

		SpeechData speechData = new SpeechData();
		// Column i holds language i-1, because column 0 is the id.
		for( int i = 1; i < line.Length; ++i )
		{
			string[] engLines = parseSpeechLines( line[i] );

			speechData.AddLines( engLines, i - 1 );
		}
		
		// On a duplicate id the first record is kept and the new one discarded.
		if( !speechChains.ContainsKey( line[0] ) ) {
			speechChains.Add( line[0], speechData );
		}
		else {
			Debug.LogError( "Duplicate Text ID: " + line[0] );
		}
	}

	void debugOutputDictionaryData() {
		Debug.Log( "PRINT DICTIONARY:- " );

		foreach (KeyValuePair<string, SpeechData> kvp in speechChains)
		{
			Debug.Log( "ID: " + kvp.Key );
			kvp.Value.block[0].Print();
			kvp.Value.block[1].Print();
		}
	}

	public void SplitCSV( string csvText ) {
		// Text before the first '@' is skipped, so every record must start with '@'.
		var splits = csvText.Split( '@' );
		for( int j = 1; j < splits.Length; ++j ) {
			var lines = splitText( splits[j] );

			// A record needs an id plus at least one text column.
			if( lines.Length > 1 ) {
				lines[0] = lines[0].Trim('\n','\r');
				addSpeechData( lines );
			}
		}
	}

	private string[] parseSpeechLines( string inputString ) {
		return inputString.Split( '\n' );
	}

	/// <summary>
	/// Quotes toggle a flag that lets commas through and are themselves dropped; a field is emitted
	/// only when an unquoted comma ends it, so a row must end with a comma to keep its last column.
	/// Example: greet,"Hi\nThere",Salut, yields greet, Hi\nThere and Salut, and the table then
	/// holds English lines Hi and There and EnglishAsia line Salut.
	/// </summary>
	private string[] splitText(string strToSplit, char splitChar = ',') {
		var finalArray = new List<string>();

		var currString = "";
		bool willIgnore = false;
		for(int i = 0; i < strToSplit.Length; i++) {
			if(strToSplit[i] == '\"')
				willIgnore = !willIgnore;
			else if(!willIgnore && strToSplit[i] == splitChar) {
				finalArray.Add(currString);
				currString = "";
			} else
				currString += strToSplit[i].ToString();
		}

		return finalArray.ToArray();
	}
}
