namespace ELVAZO.NetworkClient.Model
{
  public class ScreenStructureMenu : ScreenStructure
  {
    public bool IsRegistered { get; set; }

    /// <summary>
    /// A custom icon that exists takes priority; otherwise the base icon is used.
    /// </summary>
    public override ResourceIcon Icon
    {
      get
      {
        if (CustomIcon != null && CustomIcon.Exists)
        {
          return CustomIcon;
        }
        return base.Icon;
      }
      set
      {
        base.Icon = value;
      }
    }

    /// <summary>
    /// Defaults that identify the menu screen and let it be closed.
    /// </summary>
    public ScreenStructureMenu()
    {
      this.ProgramName = "ELVAZO";
      this.ProgramTitle = "ELVAZO Menu";
      this.MaskName = "ELVAZO Menu";
      this.CanClose = true;
    }
  }
}
