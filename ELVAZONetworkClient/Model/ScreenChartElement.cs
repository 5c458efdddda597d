/*
 * Links a chart element to a screen field, with a description that can override the field's own.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenChartElement : ScreenElement
  {
    public ScreenField Field { get; set; }

    private string description = null;
    /// <summary>
    /// Returns the field's description until one is set here, and setting null brings that fallback
    /// back. With no own description and Field null, the getter throws NullReferenceException.
    /// </summary>
    public string Description
    {
      get
      {
        if (description == null)
        {
          return Field.Description;
        }
        else
        {
          return description;
        }
      }
      set
      {
        description = value;
      }
    }
  }
}
