/*
 * Narrative tellers with explicit values 0 to 6. Each carries a lowercase Description attribute
 * string, so code that reads System.ComponentModel attributes can map a member to or from that
 * text.
 */
using System.ComponentModel;

namespace Core.Enum
{
    public enum ENarrativeTeller
	{
	    [Description("none")]
		None = 0,
	    [Description("eku")]
		Eku = 1,
	    [Description("valindra")]
		Valindra = 2,
	    [Description("rasnsi")]
		RasNsi = 3,
	    [Description("nrakka")]
		Nrakka = 4,
	    [Description("acererak")]
		Acererak = 5,
	    [Description("ninegods")]
		NineGods = 6
	}
}
