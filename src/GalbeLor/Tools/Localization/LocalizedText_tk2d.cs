namespace GalbeLor.Tools.Localization {
	using UnityEngine;
	using System;

	/// <summary>
	/// Localized text for tk2d.
	/// </summary>
	[RequireComponent(typeof(tk2dTextMesh))]
	public class LocalizedText_tk2d : MonoBehaviour {
		/// <summary>
		/// Fixed reference name, only used for grouping which ID it uses.
		/// </summary>
		public String referenceName;

		/// <summary>
		/// The localized text identifier.
		/// </summary>
		public Int32 referenceID = -1;

		/// <summary>
		/// Scale adjustment per language (PT, EN, etc.).
		/// </summary>
		public Single[] scaleAdjust = new Single[] { 1f, 1f, 1f, 1f, 1f, 1f };

		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake() {
			// Runs once per instance; call RefreshString again after switching language.
			RefreshString();
		}

		/// <summary>
		/// Sets the string using referenceID as guide.
		/// </summary>
		public void RefreshString() {
			// If reference ID is not valid, return
			if (referenceID < 0) {
				// The default of -1 means unassigned, and the mesh text is left as authored.
				return;
			}

			// Get mesh class
			tk2dTextMesh loc_comp = GetComponent<tk2dTextMesh>();
			if (loc_comp != null) {
				// Get localized version of text
				String referenceText = LocalizationTool.GetText((UInt32)referenceID);
				if (referenceText == null) {
					// A visible placeholder carrying the ID shows which entry is absent.
					loc_comp.text = "#MISSING_ID_" + referenceID;
				} else {
					loc_comp.text = referenceText;
				}

				// Commit changes
				loc_comp.Commit();

				// Change scale
				Single scale = scaleAdjust[((Int32)LocalizationTool.CurrentLanguage)];
				// Sets uniform local scale, replacing any scale set on this transform.
				transform.localScale = new Vector3(scale, scale, scale);
			}
		}
	}
}
