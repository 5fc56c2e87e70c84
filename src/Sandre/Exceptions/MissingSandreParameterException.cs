/*
 * Exception whose message is a localized resource text, then a space, then Code when it has a
 * value.
 */
namespace FendaVia.Influx.Monitoring.Sandre.Exceptions
{
	using System.Xml.Serialization;

	public class MissingSandreParameterException : Exception
	{
		public MissingSandreParameterException() { }

		public uint? Code { get; set; }

		public override string Message
		{
			get
			{
				// With Code null the message still ends in a space, e.g. "text " rather than "text
				// 42".
				return SandreResource.MissingSandreParameterExceptionMessage + " " + (this.Code.HasValue ? this.Code.Value.ToString() : string.Empty);
			}
		}
	}
}
