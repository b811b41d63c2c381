/*
 * Holds one configurable setting: its command-line switch, a type string, a value, a description,
 * an editable flag, numeric bounds and list options. AppSettings fills these from XML and writes
 * them back. AppLauncher reads Type and Value to build the command line, quoting the value when
 * Type is "file" or "dir".
 */
using System;
using System.Collections;

namespace TALLENEX.AppLauncher 
{
	public class Parameter 
	{
		// options of a parameter of type "list"
		public ArrayList Options = new ArrayList();
  		
		/// <summary>
		/// Stays false unless the XML param element has an editable attribute. A value of "yes"
		/// sets it true, and any other value sets it false.
		/// </summary>
		protected bool _editable;

		protected string _type;

		protected string _cmd;
	
		protected string _value;

		protected double _minValue;

		protected double _maxValue;

		protected string _description;

		public bool Editable 
		{
			get 
			{
				return _editable;
			}
			set 
			{
				_editable = value;
			}
		}

		public string Type 
		{
			get 
			{
				return _type;
			}
			set 
			{
				_type = value;
			}
		}

		public string Cmd
		{
			get 
			{
				return _cmd;
			}
			set 
			{
				_cmd = value;
			}
		}

		public string Value 
		{
			get
			{
				return _value;
			}

			set 
			{
				_value = value;
			}
		}

		public double MinValue 
		{
			get 
			{
				return _minValue;
			}
			set 
			{
				_minValue = value;
			}
		}
		public double MaxValue 
		{
			get 
			{
				return _maxValue;
			}
			set 
			{
				_maxValue = value;
			}
		}
		public string Description 
		{
			get 
			{
				return _description;
			}
			set 
			{
				_description = value;
			}
		}

		// Cosntructor to be used for setting values from external source like XML file
		public Parameter() 
		{
		}

		public Parameter(string cmd) 
		{
			_cmd = cmd;
		}

		public Parameter(string cmd, string type) 
		{
			_cmd = cmd;
			_type = type;
		}

		public Parameter(string cmd, string type, string val) 
		{
			_cmd = cmd;
			_type = type;
			_value = val;
		}
		
		/// <summary>
		/// Options keep the order they were added in. SaveParamsFromHashToXml numbers them from 0
		/// in the "no" attribute.
		/// </summary>
		public void AddOption(string option) 
		{
			Options.Add(option);
		}
	}
}
