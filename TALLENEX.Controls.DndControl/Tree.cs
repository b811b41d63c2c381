using System;
using System.Xml;
using System.Collections;
using System.Security;
using TALLENEX.AuxCommon;
using System.IO;

namespace TALLENEX.Controls.DndControl
{
	/// <summary>
	/// Converts one Newick tree into a .dndxml document. BuildRecursiveTree walks _newickString
	/// with a shared cursor, index, moving it past every character it reads.
	/// </summary>
	public class Tree
	{
		protected XmlDocument _xmlDoc;
		protected XmlNode _rootNode;
		public string _newickString;
		protected int index;

		// annotations - keys are seqIds, values are seq annotations
		protected Hashtable _annotFromSeqFile;
		
		public Tree()
		{
			_annotFromSeqFile = new Hashtable(); 
		}


		/// <summary>
		/// Collects FASTA header lines (starting with '&gt;') into _annotFromSeqFile. From "&gt;jsp
		/// PA2840 foo" the key is "jsp" and the value is "&gt;jsp\r\nPA2840 foo". Headers with no
		/// space, or with nothing after it, are skipped. A repeated key makes Hashtable.Add throw.
		/// </summary>
		protected void ReadAnnotationsFromSeqFile(String fileName)
		{
			StreamReader sr = new StreamReader(fileName);
			String line;
			// Closes the file also when a repeated key makes Add throw.
			using (sr)
			while ((line=sr.ReadLine())!=null)
			{
				line = line.Replace("\n","");
				line = line.Replace("\r","");
				if (line!=""&&line[0]=='>') 
				{
					// ">csp P45379/103 - EXODEOXYRIBONUCLEASE VII SMALL SUBUNIT (EXODEOXYRIBONUCL" ?

					// seqId:
					String seqId;
					String[] words = line.Split(' ');
					if (line[1]!=' ')
					{
						seqId = words[0];
					}
					else
					{
						seqId="";
						int i=0;
						for (i=1;i<words.Length;i++)
							if (words[i]!="")
							{
								seqId = words[i];
								break;
							}
					}

					// Removes punctuation, including the leading '>', so keys can match leaf
					// labels. For example, "AAQD01000160.1" becomes "AAQD010001601". Keys are cut
					// to 32 characters.
					seqId = seqId.Replace(".","");
					seqId = seqId.Replace(":","");
					seqId = seqId.Replace(";","");
					seqId = seqId.Replace(",","");
					seqId = seqId.Replace("<","");
					seqId = seqId.Replace(">","");

					if(seqId.Length>32)
						seqId=seqId.Substring(0,32);

					// add record to hash
					int idx = line.IndexOf(" ");
					if (idx!=-1)
					{
						//>jsp PA2840 ...
						//>AAQD01000160.1 166504..1666026 Methylococcus capsulatus (Bath)
						String annot = "";
						String seq = "";
						if (line[1]!=' ')
						{
							annot = line.Substring(idx+1);
							seq = line.Substring(0,idx);
						}
                        else
						{
							int idx2 = line.IndexOf(" ",idx+1);
							if (idx2!=-1)
							{
								seq = line.Substring(0,idx2);
								annot = line.Substring(idx2+1);
							}
						}


						if (annot!="")
						{
							annot = annot.Replace(">","");
							annot = annot.Replace("<","");
							annot = seq+"\r\n"+annot;
							_annotFromSeqFile.Add(seqId,annot);
						}
					}
				}
			}
			sr.Close();
		}

		// this function converts a single tree in newick format specified in fileNameAndPath into Xml format
		public void ConvertToXml(String fileNameAndPath) 
		{
			Func	aux = new Func();
			SplitFNameAndPath split = aux.SplitFilePath(fileNameAndPath);

			// read sequences from the corresponding .fasta file (if exists) to update annot for nodes
			String seqFileName = split.Path+@"\"+split.NameRoot+".fasta";
			// Annotations come from a .fasta file with the same name root in the same folder.
			// Without that file, each leaf's annotation is its own label.
			if (File.Exists(seqFileName))
			{
				ReadAnnotationsFromSeqFile(seqFileName);
			}


			StreamReader srN    = new StreamReader(fileNameAndPath);
			_newickString = "";
			String line = "";
			
			// converting a one-line tree into newick string
			while( (line = srN.ReadLine()) != null ) 
			{
				line = line.Replace("\n", ""); 
				line = line.Replace("\r", ""); 
				// Lines are joined with no separator, so a tree may span several lines.
				_newickString += line;
			}
			srN.Close();

			// Creating a new Xml file: 
			//( NAME    = NameRoot(fileNameAndPath) + ".dndxml"; PATH = fileNameAndPath.Path;
			String xmlFileName = split.Path+@"\"+split.NameRoot+".dndxml";
			// Writes a stub holding only the "dnd" root, then reads it back. Any existing .dndxml
			// with this name is overwritten. Close ends the open element.
			XmlTextWriter newXmlDoc    = new XmlTextWriter(xmlFileName, System.Text.Encoding.UTF8);
			newXmlDoc.Formatting=Formatting.Indented;
			newXmlDoc.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
			newXmlDoc.WriteStartElement("dnd");   
			newXmlDoc.Close();

			_xmlDoc   = new XmlDocument();
			_xmlDoc.Load( xmlFileName );
			_rootNode = _xmlDoc.DocumentElement;

			XmlElement tree = _xmlDoc.CreateElement("node");
			BuildRecursiveTree(tree); 

			// save xml to the disk
			_rootNode.AppendChild(tree);
			_xmlDoc.Save( xmlFileName );
			// done!
		}

		protected XmlNode Parse(string s) 
		{
			XmlNode node = null;
			return node;
		}

		
		/// <summary>
		/// Example: "(A:0.1,B:0.2);" gives one node with two child nodes, id "A" length "0.1" and
		/// id "B" length "0.2". Each '(' starts one child per comma-separated entry. The walk stops
		/// at ';' or at the matching ')'.
		/// </summary>
		protected void BuildRecursiveTree(XmlElement node)
		{
			if (index > _newickString.Length - 1) 
				return;
			if (_newickString[index] == '(') 
			{
				bool cont = true;
				while (cont) 
				{
					XmlElement childBranch = _xmlDoc.CreateElement("node");
					node.AppendChild(childBranch);
					index++;
					BuildRecursiveTree(childBranch);
					if (_newickString[index] == ';')
						return;
					if (_newickString[index] == ')') 
					{
						cont = false;
						char c;
						do
						{
							// Skips any internal-node name after ')', so only leaves get id, label
							// and annotation.
							index++;
							c = _newickString[index];
						}
						while
							(c!=':' && c!=',' && c!=')' && c!=';');
					}
				} // end of while
			} // end of if (_newickString[index]=='(')
			else 
				if (_newickString[index] != ':') 
			{
				// node character string
				int i = 0;
				char c;
				do 
				{
					i++;
					// A leaf label must be followed by ':', ',' or ')'. Otherwise the scan runs
					// past the end of the string and throws.
					c = _newickString[index + i];
				} while (c != ':' && c != ',' && c != ')');

				String label = _newickString.Substring(index, i);

				node.SetAttribute("id", label);
				node.SetAttribute("label", label);

				XmlNode annotNode = _xmlDoc.CreateElement("annotation");

				// check if we can update annotations taking them from .seq file

				String annot = (String)_annotFromSeqFile[label];
				if (annot!=null && annot!="")
					annotNode.InnerText = annot; 
				else
				   annotNode.InnerText = label;

				node.AppendChild(annotNode);
				index += i;
			}
			if (_newickString[index] == ':') 
			{
				// branch length
				int i = 0;
				char c;
				do 
				{
					i++;
					c = _newickString[index +i];
				}while (c != ',' && c!=')' && c!=';');

				string bl = _newickString.Substring(index+1, i-1);
				index += i;
				node.SetAttribute("length", bl);
			}
		}


		protected XmlElement BuildTree(string newick, XmlElement parent, int from, int to)
		{
			// Contain a branch lenth ?
			if (newick[from] !='(') 
			{
				string name = newick.Substring(from, to-from);
				parent.SetAttribute("name", name);
				return parent;
			}

			// Handle multiple branches
			int counter = 0;
			int index = 0;
			int newFrom = from;
			for (int i = from; i < to; i++) 
			{
				char c = newick[i];

				if (c == '(')
				{
					counter++;
				}
				else if (c == ')') 
				{
					counter--;
				}
				else if (c == ':') 
				{
					index = i;
				}
				if (counter > 0 && c == ',')
				{
					XmlElement childBranch = _xmlDoc.CreateElement("node");
					string val = newick.Substring(index +1, i-index-1);
					childBranch.SetAttribute("val", val);
					parent.AppendChild(BuildTree(newick, childBranch, newFrom+1, index));
					newFrom = i;
				}
			}
			return parent;
		}
	}
}
