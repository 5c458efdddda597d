/*
 * Kinds of layout field; a None field is written as blanks.
 */
namespace ELVAZO.NetworkClient.GalsaVan {
    public enum ElvazoPlusLayoutFieldType {
        
        None,
        
        Alpha,
        
        Date,
        
        Numeric,
    }
}
