// The Player: does Unity's part for this game and no more: the data folder, the table of scenes, frames, typed commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Moefan.Player
{
	public static class Host
	{
		static readonly string GameManager = "Selririx.Moefan.Managers.GameManager";

		/// <summary>
		/// Scene name (SceneNames value, or the name the code loads) → the root components its scene file holds,
		/// besides GameManager which every scene holds. Types that do not compile yet are skipped with a log line.
		/// </summary>
		public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]> {
			{ "Boot", new[] { "Selririx.Moefan.Controllers.Boot.BootStageController" } },
			{ "Title", new[] { "Selririx.Moefan.Controllers.Title.TitleController" } },
			{ "ResourceDownload", new[] { "Selririx.Moefan.Controllers.ResourceDownload.ResourceDownloadStageController" } },
			{ "Load", new[] { "Selririx.Moefan.Controllers.Load.LoadStageController" } },
			{ "GameStart", new[] { "Selririx.Moefan.Controllers.GameStart.GameStartController" } },
			{ "TutorialStory1", new[] { "Selririx.Moefan.Controllers.Tutorial.Story1.TutorialStory1Controller" } },
			{ "TutorialDate1", new[] { "Selririx.Moefan.Controllers.Tutorial.Date1.TutorialDateController" } },
			{ "Home", new[] { "Selririx.Moefan.Controllers.Home.HomeStageController" } },
			{ "QuestTop", new[] { "Selririx.Moefan.Controllers.Quest.QuestTopController" } },
			{ "QuestPreparation", new[] { "Selririx.Moefan.Controllers.QuestPreparation.QuestPreparationController" } },
			{ "Battle", new[] { "Selririx.Moefan.Controllers.Battle.BattleController" } },
			{ "BattleResult", new[] { "Selririx.Moefan.Controllers.BattleResult.BattleResultController" } },
			{ "BattleStory", new[] { "Selririx.Moefan.Controllers.BattleStory.BattleStoryStageController" } },
			{ "DateTop", new[] { "Selririx.Moefan.Controllers.Date.DateTopStageController" } },
			{ "DateTalk", new[] { "Selririx.Moefan.Controllers.Date.DateTalkStageController" } },
			{ "DateResult", new[] { "Selririx.Moefan.Controllers.Date.DateResultStageController" } },
			{ "Gacha", new[] { "Selririx.Moefan.Controllers.Gacha.GachaController" } },
			{ "GachaDirector", new[] { "Selririx.Moefan.Controllers.GachaDirector.GachaDirectorStageController" } },
			{ "GachaResult", new[] { "Selririx.Moefan.Controllers.GachaResult.GachaResultStageController" } },
			{ "MonsterList", new[] { "Selririx.Moefan.Controllers.MonsterList.MonsterCatalogController" } },
			{ "EnhancementMonster", new[] { "Selririx.Moefan.Controllers.MonsterList.MonsterEnhancementController" } },
			{ "EvolutionMonster", new[] { "Selririx.Moefan.Controllers.MonsterList.Evolution.MonsterEvolutionController" } },
			{ "EvolutionDirector", new[] { "Selririx.Moefan.Controllers.MonsterList.Evolution.EvolutionDirectorStageController" } },
			{ "Friend", new[] { "Selririx.Moefan.Controllers.Friend.FriendStageController" } },
			{ "SerialCode", new[] { "Selririx.Moefan.Controllers.SerialCode.SerialCodeStageController" } },
			{ "MonsterTest", new[] { "Selririx.Moefan.Controllers.MonsterTest.MonsterTestController" } },
			{ "MonsterPositionCheck", new[] { "Selririx.Moefan.Controllers.MonsterTest.MonsterPositionCheckController" } },
			{ "BackgroundCheck", new[] { "Selririx.Moefan.Controllers.Background.BackgroundCheckController" } },
			{ "EffectTester", new[] { "Selririx.Moefan.EffectTester" } },
		};

		static readonly Assembly Game = typeof(Selririx.Moefan.SceneNames).Assembly;

		/// <summary>Sets the data folder (null: the engine's default) and hands scene building to the table.</summary>
		public static void Start(string dataFolder)
		{
			if (dataFolder != null) {
				Directory.CreateDirectory(dataFolder);
				Application.persistentDataPath = Path.GetFullPath(dataFolder);
			}
			EngineHost.SceneBuilder = BuildScene;
			EngineHost.PrefabBuilder = BuildPrefab;
			EngineHost.PlaceholderBuilder = BuildPlaceholder;
		}

		static void BuildScene(string name)
		{
			string[] roots;
			if (!Scenes.TryGetValue(name, out roots)) {
				Debug.LogWarning("scene " + name + ": not in the scene table");
				roots = new string[0];
			}
			// every scene file holds its main camera
			EngineHost.BuildSceneObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			var types = new List<Type>();
			foreach (var typeName in roots.Concat(new[] { GameManager })) {
				var type = Game.GetType(typeName);
				if (type == null) {
					Debug.LogWarning("scene " + name + ": " + typeName + " does not compile yet, skipped");
				} else {
					types.Add(type);
				}
			}
			foreach (var root in EngineHost.BuildSceneObject(name, types.ToArray()).GetComponents<Component>()) {
				FillList(root);
			}
		}

		// What the scene and prefab files hold where the game's flow rests on it (the rest stays blank placeholders):
		// the game waits on its tween players' callbacks, which come only after the tweens they hold have played.

		// the groups the game's code plays on its tween players
		static readonly string[] TweenGroups = { "FadeIn", "FadeOut", "In", "Out", "Wait", "Charge", "Flash", "OnClick",
			"MoveUp", "MoveDown", "MoveLeft", "MoveRight", "RightOut", "ScaleDown", "MaterialIn", "BlurA", "FrameIn" };

		const string Sort = "Selririx.Moefan.Controllers.MonsterList.Sort.";
		const string Preparation = "Selririx.Moefan.Controllers.QuestPreparation.";

		/// <summary>A sort option of that type on a new part of the owner (as the prefab holds it).</summary>
		static Component SortOption(Component owner, string typeName)
		{
			return AddComponent(Part(owner, "SortOption/" + typeName), Sort + typeName);
		}

		/// <summary>A new blank part of the owner, named after the path's end.</summary>
		static GameObject Part(Component owner, string path)
		{
			var part = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(path));
			part.name = Path.GetFileName(path);
			part.transform.SetParent(owner.transform, false);
			return part;
		}

		/// <summary>The table (a TableBase) in that field of the owner filled with a pair for each value of its key enum.</summary>
		static void FillTable(Component owner, string field, Func<object, GameObject> value)
		{
			var table = owner.GetType().GetField(field).GetValue(owner);
			var list = (IList)table.GetType().GetMethod("GetList").Invoke(table, null);
			var pair = list.GetType().GetGenericArguments()[0];
			foreach (var key in Enum.GetValues(pair.BaseType.GetGenericArguments()[0])) {
				list.Add(Activator.CreateInstance(pair, key, value(key)));
			}
		}

		/// <summary>
		/// Buttons and sliders whose listener the scene or prefab file wires (component type → its button or slider field, or
		/// "" for the button on its own object, the method the click or drag calls, and the field holding the component of that method, or
		/// @type for the scene's, if not the same): the tutorial's overlays click them.
		/// </summary>
		static readonly Dictionary<string, string[][]> Clicks = new Dictionary<string, string[][]> {
			{ "Selririx.Moefan.Controllers.Common.GlobalMenu.GlobalMenuController", new[] {
				new[] { "mainQuestButton", "OnMainQuestButtonDown" }, new[] { "gachaButton", "OnGachaButtonDown" },
				new[] { "monstersButton", "OnMonsterButtonDown" }, new[] { "monsterListButton", "OnMonsterListButtonDown", "subCommandController" } } },
			{ "Selririx.Moefan.Controllers.Quest.AreaCellController", new[] { new[] { "", "OnTap" } } },
			{ "Selririx.Moefan.Controllers.Quest.QuestCellController", new[] { new[] { "", "OnTap" } } },
			{ "Selririx.Moefan.Controllers.Gacha.GachaPanelController", new[] { new[] { "", "OnTap" } } },
			{ "Selririx.Moefan.Controllers.Common.MonsterCell.UserMonsterCellController", new[] { new[] { "", "OnTap" } } },
			{ "Selririx.Moefan.Controllers.Tutorial.TeamOrganization1.TutorialTeamOrganizationController", new[] {
				new[] { "memberSelectButton", "OnMemberSelect", "@" + Preparation + "QuestPreparationConfirmController" },
				new[] { "memberSelectCommitButton", "OnMemberSelectCommit", "@" + Preparation + "QuestPreparationMemberSelectController" },
				new[] { "battleStartButton", "OnBattleStart", "@" + Preparation + "QuestPreparationConfirmController" } } },
			{ "Selririx.Moefan.Controllers.Tutorial.MonsterList1.TutorialMonsterListController", new[] {
				new[] { "oshimusuSelectButton", "OnChangeSelectLeaderMonsterMode", "@Selririx.Moefan.Controllers.MonsterList.MonsterCatalogController" },
				new[] { "oshimusuSelectCommitButton", "OnSettingExec", "@Selririx.Moefan.Controllers.MonsterList.MonsterCatalogSelectLeaderController" } } },
			{ "Selririx.Moefan.Controllers.Common.GlobalMenu.OptionController", new[] { new[] { "", "OnTap" } } },
			{ "Selririx.Moefan.Controllers.GameConfig.HelpTextButton", new[] { new[] { "", "OnClick" } } },
			{ "Selririx.Moefan.Controllers.Payment.PaymentItemController", new[] { new[] { "buyButton", "OnTap" } } },
			{ "Selririx.Moefan.Controllers.PresentBox.PresentBoxController", new[] { new[] { "allReceiveButton", "AllReceive" }, new[] { "historyButton", "OnHistoryButton" } } },
			{ "Selririx.Moefan.Controllers.GameConfig.GameConfigController", new[] { new[] { "sliderBGM", "OnChangeVolumeBGM" },
				new[] { "sliderSE", "OnChangeVolumeSE" }, new[] { "sliderVoice", "OnChangeVolumeVoice" } } },
		};

		static void WireClicks(Component component)
		{
			string[][] clicks;
			if (!Clicks.TryGetValue(component.GetType().FullName, out clicks)) {
				return;
			}
			foreach (var click in clicks) {
				var field = click[0] == "" ? null : component.GetType().GetField(click[0]);
				var control = field == null ? component.GetComponent<Button>() : field.GetValue(component);
				var methodName = click[1];
				var targetName = click.Length > 2 ? click[2] : null;
				Action onClick = () => {
					// the component of the method: this one, one it holds, or (@type) the scene's
					var target = targetName == null ? component
						: targetName.StartsWith("@") ? Active(Game.GetType(targetName.Substring(1))).LastOrDefault()
						: component.GetType().GetField(targetName).GetValue(component);
					target.GetType().GetMethod(methodName, Type.EmptyTypes).Invoke(target, null);
				};
				// a slider's listener is called as it is dragged
				if (control is Slider) {
					((Slider)control).onValueChanged.AddListener(v => onClick());
				} else {
					((Button)control).onClick.AddListener(() => onClick());
				}
			}
		}

		/// <summary>
		/// Lists that hold as many items as the game's rules reach (component type → its field, the count): a star or rarity
		/// mark for each rarity up to the highest (5), a number mark and a material slot for each of the enhancement's ten materials.
		/// </summary>
		static readonly Dictionary<string, Tuple<string, int>> Lists = new Dictionary<string, Tuple<string, int>> {
			{ "Selririx.Moefan.Controllers.Common.MonsterGet.StartsController", Tuple.Create("starImages", 5) },
			{ "Selririx.Moefan.Controllers.MonsterList.RarityMarkController", Tuple.Create("rarityImages", 5) },
			{ "Selririx.Moefan.Controllers.Load.LoadStageController", Tuple.Create("rarityStars", 5) },
			{ "Selririx.Moefan.Controllers.ResourceDownload.ResourceDownloadStageController", Tuple.Create("rarityStars", 5) },
			{ "Selririx.Moefan.Controllers.Common.MonsterCell.CheckMarkInfoController", Tuple.Create("numberCheckSprites", 10) },
			{ "Selririx.Moefan.Controllers.MonsterList.MonsterEnhancementController", Tuple.Create("sacrificeList", 10) },
		};

		/// <summary>The component's list, if the table names it, lengthened to its count: blank sprites, or new parts holding the item's component.</summary>
		static void FillList(Component component)
		{
			Tuple<string, int> list;
			if (!Lists.TryGetValue(component.GetType().FullName, out list)) {
				return;
			}
			var field = component.GetType().GetField(list.Item1);
			var items = (IList)field.GetValue(component);
			var element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0];
			var path = "Prefabs/UI/" + component.GetType().Name + "/" + field.Name;
			var full = Array.CreateInstance(element, Math.Max(items.Count, list.Item2));
			items.CopyTo(full, 0);
			for (int i = items.Count; i < full.Length; i++) {
				full.SetValue(element == typeof(Sprite) ? (object)Resources.Load<Sprite>(path + i) : Part(component, path + i).AddComponent(element), i);
			}
			field.SetValue(component, field.FieldType.IsArray ? full : Activator.CreateInstance(field.FieldType, full));
		}

		/// <summary>
		/// What a scene's or prefab's part holds beside a component the engine makes for it: the buttons its file wires,
		/// a monster list's sort options, the detail window's return button, the album's sort option, a quad for a mesh,
		/// the lists above, the tables, arrays and parts listed below, and for a tween player (which holds no tween) a short tween of each group the game plays.
		/// </summary>
		static void BuildPlaceholder(Component component)
		{
			WireClicks(component);
			FillList(component);
			var name = component.GetType().FullName;
			if (name == Sort + "MonsterListSortOptionGroupController") {
				// a monster list's sort options, the first the one chosen at start
				var options = new[] { "Level", "Rarity", "Element", "GotTime" }.Select(kind => SortOption(component, "MonsterList" + kind + "SortController")).ToArray();
				var field = component.GetType().GetField("monsterListSortOptionControllers");
				var array = Array.CreateInstance(field.FieldType.GetElementType(), options.Length);
				Array.Copy(options, array, options.Length);
				field.SetValue(component, array);
				return;
			}
			if (name == "Selririx.Moefan.Controllers.Common.MonsterCell.UserMonsterDetailWindowController") {
				// the detail window's return button, tagged for the tutorial
				var back = new GameObject("returnButton", typeof(RectTransform), typeof(Button));
				back.transform.SetParent(component.transform, false);
				back.tag = "UserMonsterDetailWindowReturnButton";
				var close = component.GetType().GetMethod("OnCloseButton");
				back.GetComponent<Button>().onClick.AddListener(() => close.Invoke(component, null));
				// a background for each of the four elements
				component.GetType().GetField("backgroundSprites").SetValue(component, Enumerable.Range(0, 4).Select(i => Resources.Load<Sprite>("Textures/UI/DetailBackground" + i)).ToArray());
				return;
			}
			if (name == "Selririx.Moefan.Controllers.Album.AlbumMonsterController") {
				component.GetType().GetField("sortOptionController").SetValue(component, SortOption(component, "AlbumMonsterListRaritySortController"));
				return;
			}
			if (name == "Selririx.Moefan.Controllers.Common.GlobalMenu.GlobalMenuController") {
				// the menu's option button opens the options
				AddComponent(((Button)component.GetType().GetField("optionButton").GetValue(component)).gameObject, "Selririx.Moefan.Controllers.Common.GlobalMenu.OptionController");
				return;
			}
			if (name == "Selririx.Moefan.Controllers.Battle.MonsterSkillEffectController") {
				// a cut-in prefab for each element
				FillTable(component, "cutinPrefabTable", element => Resources.Load<GameObject>("Prefabs/Battle/CutIn/" + element));
				return;
			}
			if (name == "Selririx.Moefan.Controllers.Battle.PlayerTeamController") {
				// the team's monster slots are its children, which its skill selection brings forward; its other parts are their siblings
				foreach (var part in component.transform.Cast<Transform>().ToList()) {
					part.SetParent(component.transform.parent, false);
				}
				var allSkill = component.GetType().GetField("playerAllSkillController").GetValue(component);
				var field = allSkill.GetType().GetField("playerMonsterControllers");
				var slots = (IList)Activator.CreateInstance(field.FieldType);
				for (int i = 0; i < 5; i++) {
					slots.Add(AddComponent(Part(component, "Prefabs/Battle/PlayerMonster" + i), "Selririx.Moefan.Controllers.Battle.PlayerMonsterController"));
				}
				field.SetValue(allSkill, slots);
				return;
			}
			if (name == "Selririx.Moefan.Controllers.Common.GlobalMenu.SubCommandController") {
				// the panel of each sub-menu
				FillTable(component, "subCommandTable", command => Part(component, "Prefabs/UI/SubCommand/" + command));
				return;
			}
			if (name == "Selririx.Moefan.Controllers.Date.DateOsawariController") {
				// the sound of each of the three stage ups
				component.GetType().GetField("osawariStageUp").SetValue(component, new Selririx.Moefan.Managers.SEKey[3]);
				return;
			}
			if (name == "Selririx.Moefan.Controllers.Date.DateOsawariTouchController") {
				// the touch panels, tagged for the position check
				foreach (var panel in new[] { "All", "Face", "Bust" }) {
					var touch = (Component)component.GetType().GetField(panel.ToLower() + "SubTouchController").GetValue(component);
					touch.gameObject.name = panel;
					touch.gameObject.tag = "CollisionPanel";
				}
				return;
			}
			if (name == "Selririx.Moefan.Controllers.GameConfig.GameConfigController") {
				// the take-over id and password
				AddComponent(Part(component, "Prefabs/UI/GameConfig/TakeOver"), "Selririx.Moefan.Controllers.GameConfig.TakeOverController");
				return;
			}
			if (component is MeshFilter) {
				// the effects' monitor: a quad
				((MeshFilter)component).mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
				return;
			}
			var playerType = Game.GetType("Selririx.Moefan.Views.Tween.Player.AbstractTweenPlayer");
			if (playerType == null || !playerType.IsInstanceOfType(component)) {
				return;
			}
			var container = (GameObject)playerType.GetField("animationContainer").GetValue(component) ?? component.gameObject;
			foreach (var group in TweenGroups) {
				AddTween(container, "ScaleCurveTween", group, 0.2f, 1f, 1f);
			}
		}

		/// <summary>The enemy layout and slot prefabs hold the enemy's controller and the tags the tutorial looks for;
		/// the GlobalMenu prefab holds the fade (image, tween player, the tweens played by group) and the popup window holder;
		/// the DebugWindow prefab holds the debug tools.</summary>
		static void BuildPrefab(string path, GameObject prefab)
		{
			if (path.StartsWith("Prefabs/Battle/Layout/layout_")) {
				// an enemy layout: the tutorial points at it by its tag
				prefab.tag = "EnemyMonsterLayout";
				return;
			}
			if (path.StartsWith("Prefabs/Battle/Layout/Enemy/") && path.EndsWith("Enemy")) {
				// an enemy slot: the enemy's controller, its picture and life gauge tagged for the tutorial
				prefab.tag = "EnemyMonster";
				var enemy = AddComponent(prefab, "Selririx.Moefan.Controllers.Battle.EnemyMonsterController");
				if (enemy != null) {
					((Component)enemy.GetType().GetField("enemyMonsterLifePointController").GetValue(enemy)).gameObject.tag = "EnemyMonsterLifeGauge";
				}
				var character = Resources.Load<GameObject>(path + "/Character");
				character.transform.SetParent(prefab.transform, false);
				character.tag = "EnemyMonsterCharacter";
				return;
			}
			if (path == "Prefabs/UI/DebugWindow") {
				// the debug tools and their battle speed popup
				var debug = AddComponent(prefab, "Selririx.Moefan.Utils.SelririxDebug");
				var speed = Resources.Load<GameObject>("Prefabs/UI/PopupWindow/ChangeBattleSpeed");
				AddComponent(speed, "Selririx.Moefan.Views.UI.PopupWindow.PopupWindowChangeBattleSpeed");
				debug.GetType().GetField("changeBattleSpeedPrefab").SetValue(debug, speed);
				return;
			}
			if (path != "Prefabs/UI/GlobalMenu") {
				return;
			}
			var fade = Resources.Load<GameObject>(path + "/GlobalFade");
			fade.transform.SetParent(prefab.transform, false);
			fade.AddComponent<Image>();
			var player = AddComponent(fade, "Selririx.Moefan.Views.Tween.Player.Impl.BasicTweenPlayer");
			if (player != null) {
				player.GetType().GetField("animationContainer").SetValue(player, fade);
			}
			AddTween(fade, "UIImageAlphaCurveTween", "FadeIn", 1f, 1f, 0f);
			AddTween(fade, "UIImageAlphaCurveTween", "FadeOut", 1f, 0f, 1f);
			AddComponent(fade, "Selririx.Moefan.Controllers.Common.GlobalMenu.GlobalFadeController");

			var popups = Resources.Load<GameObject>(path + "/PopupWindow");
			popups.transform.SetParent(prefab.transform, false);
			var holder = AddComponent(popups, "Selririx.Moefan.Controllers.Common.PopupWindowController");
			if (holder != null) {
				holder.GetType().GetField("popupWindowPrefab").SetValue(holder, Resources.Load<GameObject>("Prefabs/UI/PopupWindow/PopupWindow"));
			}
		}

		static void AddTween(GameObject container, string type, string group, float time, float from, float to)
		{
			var tween = AddComponent(container, "Selririx.Moefan.Views.Tween.Animation.Impl." + type);
			if (tween != null) {
				var t = tween.GetType();
				t.GetField("group").SetValue(tween, group);
				t.GetField("time").SetValue(tween, time);
				t.GetField("curve").SetValue(tween, new AnimationCurve(new Keyframe(0f, from), new Keyframe(1f, to)));
			}
		}

		static Component AddComponent(GameObject go, string typeName)
		{
			var type = Game.GetType(typeName);
			if (type == null) {
				Debug.LogWarning("prefab " + go.name + ": " + typeName + " does not compile yet, skipped");
				return null;
			}
			return go.AddComponent(type);
		}

		/// <summary>Runs one typed command; false on quit.</summary>
		public static bool Execute(string line, TextWriter output)
		{
			var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				return true;
			}
			var rest = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0]) {
			case "scene":
				Application.LoadLevel(rest);
				break;
			case "wait":
				Wait(float.Parse(rest, CultureInfo.InvariantCulture));
				break;
			case "call":
				Call(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), output);
				break;
			case "press":
				Press(rest, output);
				break;
			case "type":
				var nameAndText = rest.Split(new[] { ' ' }, 2);
				TypeText(nameAndText[0], nameAndText.Length > 1 ? nameAndText[1] : "", output);
				break;
			case "tap":
				EngineHost.Tap(null);
				break;
			case "texts":
				foreach (var text in Active<Text>()) {
					output.WriteLine(PathOf(text.transform) + ": " + (text.text ?? "").Replace("\n", "\\n"));
				}
				foreach (var field in Active<InputField>()) {
					output.WriteLine(PathOf(field.transform) + " [input]: " + (field.text ?? "").Replace("\n", "\\n"));
				}
				foreach (var slider in Active<Slider>()) {
					output.WriteLine(PathOf(slider.transform) + " [slider]: " + slider.value.ToString(CultureInfo.InvariantCulture));
				}
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("commands: scene NAME, wait SECONDS, call TYPE[#K].METHOD [ARGS], press NAME[#K], type NAME[#K] TEXT|VALUE, tap, texts, quit");
				break;
			}
			return true;
		}

		/// <summary>Runs frames for that much simulated time; while a request is in flight, waits for it.</summary>
		static void Wait(float seconds)
		{
			float frame = 1f / 30f;
			for (float t = 0; t < seconds; t += frame) {
				EngineHost.Run(frame);
				EngineHost.RunWhileWaiting(30f);
			}
		}

		/// <summary>Calls a method on the scene's component of that type, as a button wired in the scene's file would.</summary>
		static void Call(string[] words, TextWriter output)
		{
			var dot = words[0].LastIndexOf('.');
			int index;
			var typeName = Numbered(words[0].Substring(0, dot), out index);
			var methodName = words[0].Substring(dot + 1);
			var args = words.Skip(1).ToArray();
			var type = Game.GetTypes().FirstOrDefault(t => t.FullName == typeName || t.Name == typeName);
			var target = type == null ? null : Pick(Active(type), index);
			if (target == null && type != null && index < 0) {
				// an application-wide manager that nothing has made yet: made on first use, as the game does (its Start
				// then runs on its first frame)
				var instance = type.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
				target = instance == null ? null : (Component)instance.GetValue(null);
				if (target != null && methodName == "Start") {
					return;
				}
			}
			if (target == null) {
				output.WriteLine("no " + words[0].Substring(0, dot) + " in the scene");
				return;
			}
			// a pointer event's data is a blank one, as a touch at no particular place
			var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => p.ParameterType != typeof(PointerEventData)) == args.Length);
			if (method == null) {
				output.WriteLine("no " + typeName + "." + methodName + " with " + args.Length + " arguments");
				return;
			}
			var arg = 0;
			var values = method.GetParameters().Select(parameter => {
				var p = parameter.ParameterType;
				return p == typeof(PointerEventData) ? new PointerEventData()
					: p.IsEnum ? Enum.Parse(p, args[arg++]) : Convert.ChangeType(args[arg++], p, CultureInfo.InvariantCulture);
			}).ToArray();
			Invoke(() => {
				var result = method.Invoke(target, values);
				if (result is IEnumerator) {
					((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
				}
			});
		}

		/// <summary>A tap on the active button (or toggle) whose object has that name.</summary>
		static void Press(string numberedName, TextWriter output)
		{
			int index;
			var name = Numbered(numberedName, out index);
			// the K-th of the buttons so named, else the last that can be tapped
			var button = Pick(Active<Button>().Where(b => b.gameObject.name == name && (b.interactable || index >= 0)), index);
			if (button != null && button.interactable) {
				Invoke(() => button.onClick.Invoke());
				return;
			}
			var toggle = Pick(Active<Toggle>().Where(b => b.gameObject.name == name), index);
			if (toggle != null) {
				Invoke(() => toggle.isOn = !toggle.isOn);
				return;
			}
			output.WriteLine((button != null ? "not interactable: " : "no active button ") + numberedName);
		}

		/// <summary>The text of the active input field of that name, or the value of that slider, as a drag sets it.</summary>
		static void TypeText(string numberedName, string text, TextWriter output)
		{
			int index;
			var name = Numbered(numberedName, out index);
			var field = Pick(Active<InputField>().Where(f => f.gameObject.name == name), index);
			var slider = Pick(Active<Slider>().Where(f => f.gameObject.name == name), index);
			if (field != null) {
				Invoke(() => field.text = text);
			} else if (slider != null) {
				Invoke(() => slider.value = float.Parse(text, CultureInfo.InvariantCulture));
			} else {
				output.WriteLine("no active input field or slider " + name);
			}
		}

		/// <summary>NAME#K: NAME, and K (-1 if none).</summary>
		static string Numbered(string name, out int index)
		{
			var hash = name.LastIndexOf('#');
			index = hash < 0 ? -1 : int.Parse(name.Substring(hash + 1));
			return hash < 0 ? name : name.Substring(0, hash);
		}

		/// <summary>The K-th match in hierarchy order (from 0), or without K the last.</summary>
		static T Pick<T>(IEnumerable<T> matches, int index) where T : Component
		{
			if (index < 0) {
				return matches.LastOrDefault();
			}
			var roots = Active<Transform>().Where(t => t.parent == null).ToList();
			return matches.OrderBy(c => {
				var path = new List<string>();
				for (var t = c.transform; t != null; t = t.parent) {
					path.Insert(0, (t.parent == null ? roots.IndexOf(t) : t.GetSiblingIndex()).ToString("D6"));
				}
				return string.Join("/", path);
			}, StringComparer.Ordinal).ElementAtOrDefault(index);
		}

		/// <summary>A typed tap: runs inside a frame, as a touch does in Unity (its end-of-frame work after it).</summary>
		static void Invoke(Action action)
		{
			EngineHost.Tap(() => {
				try {
					action();
				} catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException);
				} catch (Exception e) {
					Debug.LogException(e);
				}
			});
		}

		static IEnumerable<T> Active<T>() where T : Component
		{
			return Active(typeof(T)).Cast<T>();
		}

		static IEnumerable<Component> Active(Type type)
		{
			return UnityEngine.Object.FindObjectsOfType(type).Cast<Component>();
		}

		static string PathOf(Transform transform)
		{
			var names = new List<string>();
			for (var t = transform; t != null; t = t.parent) {
				names.Insert(0, t.gameObject.name);
			}
			return string.Join("/", names);
		}

		public static void Main(string[] args)
		{
			string data = null;
			var commands = new List<string>();
			for (int i = 0; i < args.Length; i++) {
				if (args[i] == "--data" && i + 1 < args.Length) {
					data = args[++i];
				} else {
					commands.Add(args[i]);
				}
			}
			Start(data);
			Application.LoadLevel("Boot");
			string line;
			for (int i = 0; (line = i < commands.Count ? commands[i] : Console.ReadLine()) != null; i++) {
				try {
					if (!Execute(line, Console.Out)) {
						return;
					}
				} catch (Exception e) {
					// a mistyped command
					Console.WriteLine(e.Message);
				}
			}
		}
	}
}
