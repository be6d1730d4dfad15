/*
 * Parses a BBCode string into a tree of BBCodeObject nodes with a single-pass state machine over
 * its characters. Text goes into the current node's content. An opening tag creates a child,
 * leaves a "[bbcodechild]" marker where it sat in the parent's content, and becomes the current
 * node. A matching closing tag climbs back to the parent. Tags still open at the end are turned
 * back into literal text.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObriTro
{
	public class BBCodeDocument
	{
		/// <summary>
		/// Top-level containers: the first is the root created below, and more are appended only
		/// when "[/]" closes a top-level node, since only those nodes have no parent and an empty
		/// tag.
		/// </summary>
		public List<BBCodeObject> childNodes;
		
		public BBCodeDocument(string str)
		{
			childNodes = new List<BBCodeObject>();
			//Create Root Main container.
			childNodes.Add(new BBCodeObject());
			
			
			string token = string.Empty;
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
						if(token != string.Empty)
						{
							currentObject.content += token;
						}
						token = string.Empty;
					}
					else
					{
						token+=currChar;
					}
					break;
					
				case ParsingState.Tags:
					// A '/' counts only as the first character after '[', so "[/b]" closes a tag
					// while "[a/b]" opens a tag named "a/b".
					if(token == string.Empty && currChar == '/')
					{
						parsingState = ParsingState.CloseTags;
					}
					else if(currChar == ']')
					{
						parsingState = ParsingState.Contents;
						if(token != string.Empty)
						{
							BBCodeObject child = new BBCodeObject();
							child.tag = token;
							currentObject.content += "[bbcodechild]";
							currentObject.AddChild(child);
							currentObject = child;
						}
						token = string.Empty;
					}
					else if(currChar == '=')
					{
						// With "[color=red]" the "color" child is created here and becomes
						// current, so the attribute read next is stored on it; "[=red]" creates no
						// child and sets the current node's attribute instead.
						parsingState = ParsingState.TagAttribs;
						
						if(token != string.Empty)
						{
							BBCodeObject child = new BBCodeObject();
							child.tag = token;
							currentObject.content += "[bbcodechild]";
							currentObject.AddChild(child);
							currentObject = child;
						}
						token = string.Empty;
					}
					else if(currChar != ' ')
					{
						token += currChar;
					}
					break;
					
				case ParsingState.CloseTags:
					if(currChar == ']')
					{
						parsingState = ParsingState.Contents;
						// An unmatched close tag is kept as literal text; for example, "[/i]"
						// inside a "b" node appends "[/i]" to that node's content.
						if(currentObject.tag != token)
						{
							currentObject.content += ("[/" + token + "]");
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
						token = string.Empty;
					}
					else if(currChar != ' ')
					{
						token += currChar;
					}
					break;
					
				case ParsingState.TagAttribs:
					if(currChar == ']')
					{
						parsingState = ParsingState.Contents;
						if(token != string.Empty)
						{
							currentObject.attribute = token;
						}
						token = string.Empty;
					}
					else
					{
						token += currChar;
					}
					break;
				}
			}
			// A tag cut off by the end of input is appended without its '[', so "ab[c" ends with
			// root content "abc".
			if(token != string.Empty)
			{
				currentObject.content += token;
			}
			// Unclosed tags are rebuilt as literal openers. With "x[b]y", the child gets content
			// "[b]y" and an empty tag, and the loop stops at the root, whose tag is already empty.
			// The child and its marker in the root stay in place.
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
