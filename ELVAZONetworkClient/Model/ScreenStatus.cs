/*
 * A serializable status text with current and maximum step counts.
 */
using System;

namespace ELVAZO.NetworkClient.Model
{
  [Serializable]
  public class ScreenStatus
  {
    public string Text { get; set; }
    public int CurrentStep { get; set; }
    public int MaxSteps { get; set; }
  }
}
