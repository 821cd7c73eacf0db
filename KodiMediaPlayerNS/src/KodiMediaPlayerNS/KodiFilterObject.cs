/*
 * A single filter rule made of field, operator and value, which the JsonProperty names serialize
 * as lowercase "field", "operator" and "value" keys.
 */
using Newtonsoft.Json;

namespace KodiMediaPlayerNS
{
	public class KodiFilterObject
	{
		
		private string field;
		private string _operator;
		private string value;
		
		[JsonProperty(PropertyName = "field")]
		public string Field
		{
			get
			{
				return this.field;
			}
			
			set
			{
				this.field = value;
			}
		}
		
		
		[JsonProperty(PropertyName = "operator")]
		public string Operator
		{
			get
			{
				return this._operator;
			}
			
			set
			{
				this._operator = value;
			}
		}
		
		
		[JsonProperty(PropertyName = "value")]
		public string Value
		{
			get
			{
				return this.value;
			}
			
			set
			{
				this.value = value;
			}
		}
		
	}
}
