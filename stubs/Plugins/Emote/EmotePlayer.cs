// Stand-in for E-mote's EmotePlayer: a renderer that holds its data, timeline labels and variables; with no device to draw on, every timeline ends at once.
using System.Collections.Generic;
using UnityEngine;

public class EmotePlayer : MonoBehaviour
{
	public class Variable
	{
		public string label;
		public float minValue;
		public float maxValue;
	}

	byte[] data;
	readonly Dictionary<string, float> variables = new Dictionary<string, float>();
	readonly Dictionary<string, float> blendRatios = new Dictionary<string, float>();

	public string mainTimelineLabel;
	public string diffTimelineLabel;
	public float bustScale = 1f;

	// ラベルと変数の一覧は E-mote のデータの中身 (ここでは読まない)
	public string[] mainTimelineLabels = new string[0];
	public string[] diffTimelineLabels = new string[0];
	public List<Variable> variableList = new List<Variable>();

	public void LoadData(byte[] data)
	{
		this.data = data;
	}

	public void UnloadData()
	{
		data = null;
	}

	public void SetVariable(string label, float value, float time, float easing)
	{
		variables[label] = value;
	}

	public void SetTimelineBlendRatio(string label, float value, float time, float easing, bool stopWhenBlendEnd = false)
	{
		blendRatios[label] = value;
	}

	public bool IsTimelinePlaying(string label)
	{
		return false;
	}

	// タイムラインはすぐ終わるので止めるものはない
	public void StopTimeline(string label)
	{
	}
}
