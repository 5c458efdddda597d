/*
 * One row of a list: a key, a selectable flag, its cells, and nested sub-records that form a tree.
 */
using System.Collections.Generic;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenRecord
  {
    public string Key { get; set; }
    public bool Selectable { get; set; }
    public List<ScreenRecord> SubRecords { get; set; }
    public List<ScreenCell> Cells { get; private set; }

    public ScreenRecord()
    {
      this.SubRecords = new List<ScreenRecord>();
      this.Cells = new List<ScreenCell>();
    }
  }
}
