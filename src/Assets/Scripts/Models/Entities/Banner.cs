/*
 * Banner entity whose text fields are decoded on demand: messages into a BannerMessage list,
 * actionValue into an ActionValue, and category and action strings into enums that throw
 * InvalidEnumArgumentException when unknown. IsOpened limits the banner to the half-open window
 * between its parsed open and close times.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
	public class Banner : BaseEntity
	{
		public enum Category
		{
			Gacha, Home, Quest
		}

		public enum Action
		{
			Scene, WebView
		}

		/// <summary>
		/// Decoded target of a banner action; GetName turns its name string into the Name enum or
		/// throws with that string.
		/// </summary>
		public class ActionValue
		{
			public enum Name
			{
				MainArea, SpecialArea, Quest, Date, Gacha, EnhancementMonster, EvolutionMonster,
				MonsterList, Friend, SerialCode, Notice, Browser
			}

			public string name;
			public long id;
			public string url;

			public Name GetName()
			{
				return this.GetName(this.name);
			}

			private Name GetName(string name)
			{
				Option<Name> opt = Enum<Name>.ParseOption(name, true);
				if (!opt.IsDefined())
				{
					throw new InvalidEnumArgumentException(name);
				}
				return opt.Get();
			}
		}

		public long id;
		public string name;
		public long priority;
		public string category;
		public string messages;
		public string action;
		public string actionValue;
		public string openTime;
		public string closeTime;
		public string hash;

		public DateTime OpenTime { get { return Parse(this.openTime); } }
		public DateTime CloseTime { get { return Parse(this.closeTime); } }

		public bool IsOpened(DateTime time)
		{
			if (this.OpenTime <= time && time < this.CloseTime)
			{
				return true;
			}
			return false;
		}

		public Option<List<BannerMessage>> GetMessages()
		{
			// Null or empty text yields None rather than an empty list; otherwise the JSON array
			// is deserialized and copied into a new list.
			if (this.messages.IsNullOrEmpty())
			{
				return new None<List<BannerMessage>>();
			}
			BannerMessage[] array = JsonFx.Json.JsonReader.Deserialize<BannerMessage[]>(this.messages);
			List<BannerMessage> list = new List<BannerMessage>();
			list.AddRange(array);
			return new Some<List<BannerMessage>>(list);
		}

		public Category GetCategory()
		{
			return GetCategory(this.category);
		}

		public Action GetAction()
		{
			return GetAction(this.action);
		}

		public ActionValue GetActionValue()
		{
			return JsonFx.Json.JsonReader.Deserialize<ActionValue>(this.actionValue);
		}

		public static Category GetCategory(string category)
		{
			// The exception object is created on every call, even when the string parses.
			return Enum<Category>.ParseOption(category, true).GetOrException(new InvalidEnumArgumentException(category));
		}

		public static Action GetAction(string action)
		{
			return Enum<Action>.ParseOption(action, true).GetOrException(new InvalidEnumArgumentException(action));
		}
	}
}
