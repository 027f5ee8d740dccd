/*
 * XML helpers built on XmlSerializer and XDocument. They deserialize strings or documents into
 * types, test whether a document fits a type, and check an error root, optionally showing its
 * message through the message display found via convergence. They also list node children, find
 * attributes by name and re-indent raw XML text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

using UnityEngine;

using com.rensavik.Unity.Convergence.Abstractions;

using Prividex.Code.Common.Interfaces.UI.MessageDisplay;

namespace VelroLix
{
	public static class XmlExtentions
	{
		private const string _indentSymbol = "    ";

		/// <summary>
		/// Доставать из <paramref name="text"/> <see cref="XmlModels.Error.Root"/>, смотреть есть ли ошибка 
		/// (если нет то возвращается true, а если есть, то показывается сообщение об ошибке и возвращается false)
		/// </summary>
		/// <returns>true - если ошибки НЕТ, false - если ОШИБКА есть</returns>
		public static bool NoXmlError( this string text, bool showErrorWindow = true ) => NoXmlError( text.ToXml<XmlModels.Error.Root>(), showErrorWindow );
		public static bool NoXmlError( this XDocument xDoc, bool showErrorWindow = true ) => NoXmlError( xDoc.Deserialize<XmlModels.Error.Root>(), showErrorWindow );
		/// <summary>
		/// Returns true when there is no error; otherwise it can show the error text and returns
		/// false. The message display is looked up anew on each error.
		/// </summary>
		public static bool NoXmlError( this XmlModels.Error.Root error, bool showErrorWindow = true )
		{
			if (error.IsError)
			{
				if (showErrorWindow)
				{
					var mD = ScriptableObjectsStaticInterface.Get<IConvergence>( null ).Ask<IMessageDisplay>();
					mD.ShowMessage( error.Error );
				}

				return false;
			}
			else return true;
		}


		/// <summary>
		/// XmlSerializer.CanDeserialize only checks that the root element matches what T expects,
		/// not the full content. The string overload lets XDocument.Parse throw on malformed text
		/// rather than return false.
		/// </summary>
		public static bool CanToXml<T>( this string text ) => text.CanDeserialize<T>();
		public static bool CanToXml<T>( this XDocument xDoc ) => xDoc.CanDeserialize<T>();
		private static bool CanDeserialize<T>( this string text ) => XDocument.Parse( text ).CanDeserialize<T>();
		private static bool CanDeserialize<T>( this XDocument xDoc ) => new XmlSerializer( typeof( T ) ).CanDeserialize( xDoc.CreateReader() );

		/// <summary>
		/// ToXml, Parse and Deserialize on a string perform the same parse-then-deserialize.
		/// </summary>
		public static T ToXml<T>( this string text ) => text.Deserialize<T>();
		public static T Parse<T>( this string text ) => text.Deserialize<T>();
		public static T Deserialize<T>( this string text ) => XDocument.Parse( text ).Deserialize<T>();
		public static T Deserialize<T>( this XDocument xDoc ) => (T)new XmlSerializer( typeof( T ) ).Deserialize( xDoc.CreateReader() );

		/// <summary>
		/// Only a parse failure returns false; a deserialization exception still propagates.
		/// </summary>
		public static bool TryParse<T>( this string text, out T result )
		{
			XDocument xDoc = null;
			try
			{
				xDoc = XDocument.Parse( text );
			}
			catch ( Exception ) { result = default( T ); return false; }
			result = (T)new XmlSerializer( typeof( T ) ).Deserialize( xDoc.CreateReader() );

			return true;
		}

		/// <summary>
		/// Copies the direct children in document order.
		/// </summary>
		public static XmlNode[] ToArray( this XmlNode parent )
		{
			List<XmlNode> list = new List<XmlNode>();
			foreach (XmlNode child in parent)
				list.Add( child );
			return list.ToArray();
		}

		/// <summary>
		/// First attribute whose name matches exactly, or null.
		/// </summary>
		public static XmlAttribute GetAttribute( this XmlAttributeCollection collection, string attrName )
		{
			XmlAttribute attr = null;

			foreach (XmlAttribute attribute in collection)
			{
				if (attribute.Name == attrName)
				{
					attr = attribute;
					break;
				}
			}

			return attr;
		}

		/// <summary>
		/// Starts a new line before each '&lt;', indented by the current depth. Opening tags raise
		/// the depth afterwards, '&lt;/' lowers it first, '&lt;!' keeps it, and '/&gt;' lowers it.
		/// Example: "&lt;a&gt;&lt;b/&gt;&lt;/a&gt;" becomes lines "&lt;a&gt;", "    &lt;b/&gt;" and
		/// "&lt;/a&gt;", with a leading line break.
		/// </summary>
		public static string FormatXmlString( this string xmlString )
		{
			StringBuilder result = new StringBuilder();
			int nolvl = 0;
			for (int i = 0; i < xmlString.Length; i++)
			{
				char c = xmlString[i];
				switch (c)
				{
					case '<':
						char c1 = xmlString[i + 1];
						result.Append( "\r\n" );
						if (c1 == '!')
						{
							for (int j = 0; j < nolvl; j++)
								result.Append( _indentSymbol );
						}
						else if (c1 == '/')
						{
							--nolvl;
							for (int j = 0; j < nolvl; j++)
								result.Append( _indentSymbol );
						}
						else
						{
							for (int j = 0; j < nolvl; j++)
								result.Append( _indentSymbol );
							++nolvl;
						}
						result.Append( c );
						break;
					case '>':
						result.Append( c );
						break;
					case '/':
						if (xmlString[i + 1] == '>')
							--nolvl;
						result.Append( c );
						break;
					default:
						result.Append( c );
						break;
				}
			}

			return result.ToString();
		}
	}
}
