namespace ELVAZO.NetworkClient.Model
{
  /// <summary>
  /// Entry of a task group (Aufgabengruppe): a program start offered on the screen.
  /// </summary>
  public class ScreenAufgabengruppenItem : ScreenElement
  {
    public string Befehl { get; set; }

    public string Ubidx { get; set; }

    public ResourceIcon Icon { get; set; }
  }
}
