/*
 * XML-mapped item descriptions for System.Xml.Serialization. Attribute and element names in the
 * XML map to properties, and list properties collect repeated child elements. Two root wrappers
 * accept either an items or a root top element with the same item children and expose them
 * uniformly through ItemsDatasBase. ItemActions turns a comma-joined attribute into a list while
 * it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Data.Item
{
	/// <summary>
	/// Because this is a struct, copies read from a list are independent values; changing one does
	/// not change the list element.
	/// </summary>
	[XmlRoot(ElementName = "inc")]
	public struct EncrustationData : IItemEncrustationData
	{
		[XmlAttribute(AttributeName = "is_item")]
		public bool IsItemInstance { get; set; }
		
		[XmlAttribute(AttributeName = "ts")]
		public string Timestamp { get; set; }
		
		[XmlAttribute(AttributeName = "slot")]
		public int Slot { get; set; }
		
		[XmlAttribute(AttributeName = "img")]
		public string FrontImageName { get; set; }
		
		[XmlAttribute(AttributeName = "img_unity")]
		public string FrontImageNameUnity { get; set; }
		
		[XmlAttribute(AttributeName = "img_back")]
		public string BackImageName { get; set; }
		
		[XmlAttribute(AttributeName = "img_webgl")]
		public string PathToForegroundWebGL { get; set; }
		
		[XmlAttribute(AttributeName = "img_desktop")]
		public string PathToForegroundDesktop { get; set; }
		
		[XmlAttribute(AttributeName = "img_android")]
		public string PathToForegroundAndroid { get; set; }
		
		[XmlAttribute(AttributeName = "img_ios")]
		public string PathToForegroundIos { get; set; }
		
		[XmlAttribute(AttributeName = "slot_type")]
		public int SlotType { get; set; }
		
		[XmlAttribute(AttributeName = "stone_expire")]
		public int StoneExpire { get; set; }
		
		[XmlAttribute(AttributeName = "inc_art_id")]
		public long IncArtId { get; set; }
		
		/// <summary>
		/// The element's inner text, as opposed to its attributes, goes here.
		/// </summary>
		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName = "incrustation")]
	public struct Encrustation
	{
		/// <summary>
		/// XmlElement on a list with no wrapper element maps each repeated inc child directly under
		/// incrustation to one entry.
		/// </summary>
		[XmlElement(ElementName = "inc")]
		public List<EncrustationData> EncrustationDatas { get; set; }
	}

	[XmlRoot(ElementName = "rune")]
	public struct Rune : IItemRuneData
	{
		[XmlAttribute(AttributeName = "is_item")]
		public bool IsItemInstance { get; set; }
		
		[XmlAttribute(AttributeName = "ts")]
		public string Timestamp { get; set; }
		
		[XmlAttribute(AttributeName = "art_id")]
		public long ArticuleId { get; set; }
		
		[XmlAttribute(AttributeName = "img")]
		public string FrontImageName { get; set; }
		
		[XmlAttribute(AttributeName = "img_back")]
		public string BackImageName { get; set; }
		
		[XmlAttribute(AttributeName = "img_unity")]
		public string FrontImageNameUnity { get; set; }
		
		[XmlAttribute(AttributeName = "img_webgl")]
		public string PathToForegroundWebGL { get; set; }
		
		[XmlAttribute(AttributeName = "img_desktop")]
		public string PathToForegroundDesktop { get; set; }
		
		[XmlAttribute(AttributeName = "img_android")]
		public string PathToForegroundAndroid { get; set; }
		
		[XmlAttribute(AttributeName = "img_ios")]
		public string PathToForegroundIos { get; set; }
		
		[XmlAttribute(AttributeName = "color")]
		public string Color { get; set; }
		
		[XmlAttribute(AttributeName = "expire")]
		public int RuneExpire { get; set; }
		
		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName = "impr_pic")]
	public struct ImprPic
	{
		[XmlElement(ElementName = "pic")]
		public List<string> Pic { get; set; }
	}

	[XmlRoot(ElementName = "recept")]
	public struct Recept
	{
		[XmlElement(ElementName = "ingr")]
		public List<Ingredient> IngredientsList { get; set; }
		
		[XmlAttribute(AttributeName = "prod_art_id")]
		public long ProdArticuleId { get; set; }
		
		[XmlAttribute(AttributeName = "prod_title")]
		public string ProdTitle { get; set; }
		
		/// <summary>
		/// The count is kept as raw attribute text, so callers must parse it themselves.
		/// </summary>
		[XmlAttribute(AttributeName = "prod_cnt")]
		public string ProdCnt { get; set; }
		
		[XmlAttribute(AttributeName = "prod_color")]
		public string ProdColor { get; set; }
	}

	[XmlRoot(ElementName = "ingr")]
	public struct Ingredient
	{
		[XmlAttribute(AttributeName = "art_id")]
		public long ArticuleId { get; set; }
		
		[XmlAttribute(AttributeName = "cnt")]
		public string Cnt { get; set; }
		
		[XmlAttribute(AttributeName = "color")]
		public string Color { get; set; }
		
		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName = "inshop")]
	public struct Inshop
	{
		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName = "action")]
	public struct ItemAction : IItemActionData
	{
		/// <summary>
		/// Title is a child element, not an attribute.
		/// </summary>
		[XmlElement(ElementName = "title")]
		public string Title { get; set; }
		
		/// <summary>
		/// XmlSerializer reads bool attributes in xs:boolean form: true, false, 1 or 0.
		/// </summary>
		[XmlAttribute(AttributeName = "show_form")]
		public bool ShowForm { get; set; }
		
		[XmlAttribute(AttributeName = "acode")]
		public string Acode { get; set; }
		
		[XmlAttribute(AttributeName = "link")]
		public string Link { get; set; }
		
		[XmlAttribute(AttributeName = "many_actions")]
		public int ManyActions { get; set; }
		
		[XmlAttribute(AttributeName = "unpack_id")]
		public string UnpackId { get; set; }
		
		[XmlAttribute(AttributeName = "multiplier")]
		public int Multiplier { get; set; }
	}

	[XmlRoot(ElementName = "actions")]
	public struct ItemActions
	{
		/// <summary>
		/// Backing field, so the setter can also rebuild AdditionalActions.
		/// </summary>
		private string additionalActionsJoined;

		/// <summary>
		/// Set only through AdditionalActionsJoined. If that attribute is absent, the setter never
		/// runs and this stays null.
		/// </summary>
		public List<string> AdditionalActions { get; set; }
		
		[XmlAttribute(AttributeName = "add_actions")]
		public string AdditionalActionsJoined
		{
			get { return additionalActionsJoined; }
			set
			{
				additionalActionsJoined = value;
				// Split keeps empty parts, so "a,b,,c" gives four entries, one of them empty. A
				// null value throws here.
				AdditionalActions = additionalActionsJoined.Split(',').ToList();
			}
		}
		
		[XmlElement(ElementName = "action")]
		public List<ItemAction> ItemActionsList { get; set; }
	}

	/// <summary>
	/// Lets callers deserialize either root tag and read the items through one method.
	/// </summary>
	public abstract class ItemsDatasBase
	{
		public abstract List<IFullItemData> GetItemDatas();
	}

	[XmlRoot(ElementName = "items")]
	public class ItemsDatasWithItemsRootTag : ItemsDatasBase
	{
		[XmlElement(ElementName = "item")]
		public List<FullItemData> ItemsDatas { get; set; }

		public override List<IFullItemData> GetItemDatas()
		{
			// Returns a new list of the same item objects cast to the interface. When ItemsDatas
			// is null, it returns an empty list, so callers never get null.
			var itemDatas = ItemsDatas == null ? null : ItemsDatas.Cast<IFullItemData>().ToList();
			return itemDatas ?? new List<IFullItemData>();
		}
	}

	[XmlRoot(ElementName = "root")]
	public class ItemsDatasWithRootRootTag : ItemsDatasBase
	{
		[XmlElement(ElementName = "item")]
		public List<FullItemData> ItemsDatas { get; set; }

		public override List<IFullItemData> GetItemDatas()
		{
			// Same as the items-root variant; only the XML root name differs.
			var itemDatas = ItemsDatas == null ? null : ItemsDatas.Cast<IFullItemData>().ToList();
			return itemDatas ?? new List<IFullItemData>();
		}
	}

	[XmlRoot(ElementName = "item")]
	public class PrimaryItemData : IPrimaryItemData
	{
		[XmlAttribute(AttributeName = "id")]
		public long Id { get; set; }
		
		[XmlAttribute(AttributeName = "title")]
		public string Title { get; set; }
		
		[XmlAttribute(AttributeName = "color")]
		public string Color { get; set; }
		
		[XmlAttribute(AttributeName = "art_id")]
		public int ArticuleId { get; set; }
		
		[XmlAttribute(AttributeName = "amount")]
		public int Amount { get; set; }
		
		[XmlAttribute(AttributeName = "expire")]
		public long Expire { get; set; }

		public DateTime BornTime
		{
			// Not read from XML: each access returns the current local time, so two reads give
			// different values.
			get { return DateTime.Now; }
		}
	}
}
