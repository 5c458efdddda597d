/*
 * A screen element holding the rows and column definitions of a list. It also keeps a first-in,
 * first-out queue of record actions waiting to run, and flags for sub-records, reordering and a
 * preview panel.
 */
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;
using System.Collections.Generic;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenContainer : ScreenElement
  {
    public List<ScreenRecord> Records { get; private set; }
    public List<ScreenColumn> Columns { get; private set; }
    public bool HasSubRecords { get; set; }

    public ScreenFunction DefaultPopup { get; set; }

    public Queue<RecordAction> ScheduledRecordActions { get; private set; }

    public bool ReorderSequence { get; set; }

    public bool PreviewPanelEnabled { get; set; }


    /// <summary>
    /// The collections are created only here and have private setters, so they are never null.
    /// </summary>
    public ScreenContainer()
    {
      this.Records = new List<ScreenRecord>();
      this.Columns = new List<ScreenColumn>();
      this.HasSubRecords = false;
      this.ScheduledRecordActions = new Queue<RecordAction>();
    }
  }
}
