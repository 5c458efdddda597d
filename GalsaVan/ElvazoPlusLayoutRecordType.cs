/*
 * Lists the three kinds of record that a layout can describe.
 */
namespace ELVAZO.NetworkClient.GalsaVan
{
	enum ElvazoPlusLayoutRecordType
	{
		General,
		Header,
		Position
	}
}
