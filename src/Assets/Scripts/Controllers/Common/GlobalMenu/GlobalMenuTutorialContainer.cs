/*
 * Holds six GameObject and Button pairs: main quest, gacha, monsters, monster list, menu and
 * option. GlobalMenuController builds it from its inspector references and returns it from
 * GetGlobalMenuTutorialContainer, so other code can reach those menu elements. Every property has
 * a private setter, so the constructor is the only place that assigns them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
public class GlobalMenuTutorialContainer {
	/// <summary>
	/// Arguments come in GameObject, Button pairs in a fixed order. Two arguments of the same type
	/// can be swapped and it still compiles, so keep the order the same as
	/// GetGlobalMenuTutorialContainer.
	/// </summary>
	public GlobalMenuTutorialContainer (
		GameObject mainQuestGameObject, Button mainQuestButton,
		GameObject gachaGameObject, Button gachaButton,
		GameObject monstersGameObject, Button monstersButton,
		GameObject monsterListGameObject, Button monsterListButton,
		GameObject menuGameObject, Button menuButton,
		GameObject optionGameObject, Button optionButton
	)
	{
		MainQuestGameObject = mainQuestGameObject;
		MainQuestButton = mainQuestButton;

		GachaGameObject = gachaGameObject;
		GachaButton = gachaButton;

		MonstersGameObject = monstersGameObject;
		MonstersButton = monstersButton;

		MonsterListGameObject = monsterListGameObject;
		MonsterListButton = monsterListButton;

		MenuGameObject = menuGameObject;
		MenuButton = menuButton;

		OptionGameObject = optionGameObject;
		OptionButton = optionButton;
	}

	/// <summary>
	/// Private setters keep each reference fixed after construction.
	/// </summary>
	public GameObject MainQuestGameObject { get; private set; }
	public Button     MainQuestButton     { get; private set; }
	public GameObject GachaGameObject     { get; private set; }
	public Button     GachaButton         { get; private set; }
	public GameObject MonstersGameObject  { get; private set; }
	public Button     MonstersButton      { get; private set; }
	public GameObject MonsterListGameObject { get; private set; }
	public Button     MonsterListButton   { get; private set; }
	public GameObject MenuGameObject      { get; private set; }
	public Button     MenuButton          { get; private set; }
	public GameObject OptionGameObject    { get; private set; }
	public Button     OptionButton        { get; private set; }
}
}
