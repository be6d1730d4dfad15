using System.Collections.Generic;
using UnityEngine;

namespace ObriTro
{
	public class BBCodeDocument
	{
		public List<BBCodeObject> childNodes;
		
		public BBCodeDocument(string str)
		{
			childNodes = new List<BBCodeObject>();
			//Create Root Main container.
			childNodes.Add(new BBCodeObject());
			
			
			string someString = string.Empty;
			BBCodeObject currentObject = childNodes[0];
			ParsingState parsingState = ParsingState.Contents;
			foreach(char currChar in str)
			{
				switch(parsingState)
				{
				case ParsingState.Contents:
					if(currChar == '[')
					{
						parsingState = ParsingState.Tags;
						if(someString != string.Empty)
						{
							currentObject.content += someString;
						}
						someString = string.Empty;
					}
					else
					{
						someString+=currChar;
					}
					break;
					
				case ParsingState.Tags:
					if(someString == string.Empty && currChar == '/')
					{
						parsingState = ParsingState.CloseTags;
					}
					else if(currChar == ']')
					{
						parsingState = ParsingState.Contents;
						if(someString != string.Empty)
						{
							BBCodeObject child = new BBCodeObject();
							child.tag = someString;
							currentObject.content += "[bbcodechild]";
							currentObject.AddChild(child);
							currentObject = child;
						}
						someString = string.Empty;
					}
					else if(currChar == '=')
					{
						parsingState = ParsingState.TagAttribs;
						
						if(someString != string.Empty)
						{
							BBCodeObject child = new BBCodeObject();
							child.tag = someString;
							currentObject.content += "[bbcodechild]";
							currentObject.AddChild(child);
							currentObject = child;
						}
						someString = string.Empty;
					}
					else if(currChar != ' ')
					{
						someString += currChar;
					}
					break;
					
				case ParsingState.CloseTags:
					if(currChar == ']')
					{
						parsingState = ParsingState.Contents;
						if(currentObject.tag != someString)
						{
							currentObject.content += ("[/" + someString + "]");
						}
						else if(currentObject.parent != null)
						{
							currentObject = currentObject.parent;
						}
						else
						{
							currentObject = new BBCodeObject();
							childNodes.Add(currentObject);
						}
						someString = string.Empty;
					}
					else if(currChar != ' ')
					{
						someString += currChar;
					}
					break;
					
				case ParsingState.TagAttribs:
					if(currChar == ']')
					{
						parsingState = ParsingState.Contents;
						if(someString != string.Empty)
						{
							currentObject.attribute = someString;
						}
						someString = string.Empty;
					}
					else
					{
						someString += currChar;
					}
					break;
				}
			}
			if(someString != string.Empty)
			{
				currentObject.content += someString;
			}
			while(currentObject.tag != string.Empty)
			{
				string contents = "[" + currentObject.tag;
				if(currentObject.attribute != string.Empty)
				{
					contents += "=" + currentObject.attribute;
				}
				contents += "]" + currentObject.content;
				currentObject.content = contents;
				currentObject.tag = string.Empty;
				if(currentObject.parent != null)
				{
					currentObject = currentObject.parent;
				}
				else
				{
					break;
				}
			}
		}
		
		public void DebugContents()
		{
			foreach(BBCodeObject obj in childNodes)
			{
				obj.DebugContents();
			}
		}
		
		enum ParsingState
		{
			Tags,
			TagAttribs,
			CloseTags,
			Contents,
		}
	}
}
