/*
 * A setting holder exposes its MonoBehaviour, index, key, selector sprite, wrapped setting and
 * selector visibility, plus Initialize and Refresh.
 */
using UnityEngine;

namespace OnlineScreen
{
	public interface ISettingContainer
	{
		MonoBehaviour MonoBehaviour { get; }
		int Idx { get; set; }
		string Key { get; }
		tk2dBaseSprite Selector { get; }
		ISetting ISetting { get; }

		bool SelectorActive { get; set; }

		void Initialize();
		void Refresh();
	}
}
