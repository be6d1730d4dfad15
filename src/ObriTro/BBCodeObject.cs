/*
 * Node of the BBCode tree: content holds text with one "[bbcodechild]" marker per child, in the
 * same order as innerObject, and parent links back to the enclosing node.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObriTro
{
	public class BBCodeObject
	{
		public string content;
		public string tag;
		public string attribute;
		public List<BBCodeObject> innerObject;
		
		public BBCodeObject parent;
			
		public BBCodeObject()
		{
			attribute = string.Empty;
			tag = string.Empty;
			content = string.Empty;
			innerObject = null;
			parent = null;
			innerObject = new List<BBCodeObject>();
		}
		
		public void AddChild(BBCodeObject child)
		{
			innerObject.Add(child);
			// The parent link is what lets the parser return to the enclosing node on a closing
			// tag and during the final unwinding of unclosed tags.
			child.parent = this;
		}
		
		public void DebugContents()
		{
			if(tag != string.Empty)
			{
				UnityEngine.Debug.LogError("tag: " + tag);
			}
			if(attribute != string.Empty)
			{
				UnityEngine.Debug.LogError("attribute: " + attribute);
			}
			if(content != string.Empty)
			{
				UnityEngine.Debug.LogError("content: " + content);
			}
			foreach(BBCodeObject obj in innerObject)
			{
				obj.DebugContents();
			}
		}
	}
}
