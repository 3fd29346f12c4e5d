/*
 * Holds an ordered list of file-transfer tasks and saves and loads it as XML. Each task has origin
 * and destination paths plus flags for deleting the origin and replacing an existing destination.
 * SaveSchedule writes a root iVATDistributionSchedule element with one Task element per item, and
 * LoadSchedule reads every Task element back, appending to what the list already holds. Booleans
 * are written with bool.ToString, which Convert.ToBoolean parses on load, so saved flags load back
 * unchanged.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Windows.Forms;

namespace Galmelia.Core.Update
{
  public class iVATDistributionSchedule
  {
    /// <summary>
    /// An untyped list; GetItem and SaveSchedule cast every element back to
    /// iVATDistributionScheduleItem, so only such items may be stored.
    /// </summary>
    private readonly ArrayList scheduleItems = new ArrayList();

    public iVATDistributionSchedule()
    {
    }

    #region Fileoperations

    /// <summary>
    /// An index at or beyond Count gives null instead of throwing, so callers can walk from 0 until
    /// null comes back.
    /// </summary>
    public iVATDistributionScheduleItem GetItem(int index)
    {
      if (index < scheduleItems.Count)
      {
        return (iVATDistributionScheduleItem)scheduleItems[index];
      }
      return null;
    }

    public void AddItem(iVATDistributionScheduleItem scheduleItem)
    {
      scheduleItems.Add(scheduleItem); 
    }

    /// <summary>
    /// A missing file leaves the list unchanged. Existing items are kept, so loading the same file
    /// twice duplicates every task.
    /// </summary>
    public void LoadSchedule(string filePath)
    {
      // Load Settings from Xml-File
      if (System.IO.File.Exists(filePath))
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(filePath);

        // GetElementsByTagName matches Task elements at any depth, not only direct children of the
        // root.
        XmlNodeList taskElementList = doc.GetElementsByTagName("Task");
        for (int i = 0; i < taskElementList.Count; i++)
        {
          XmlNode taskNode = taskElementList[i];
          iVATDistributionScheduleItem scheduleItem = new iVATDistributionScheduleItem();

          XmlNode ChildNode;

          ChildNode = taskNode.SelectSingleNode("OriginFilePath");
          if (ChildNode != null)
          {
            scheduleItem.OriginFilePath = ChildNode.InnerText;
          }

          ChildNode = taskNode.SelectSingleNode("DestinationFilePath");
          if (ChildNode != null)
          {
            scheduleItem.DestinationFilePath = ChildNode.InnerText;
          }

          ChildNode = taskNode.SelectSingleNode("DeleteOriginFile");
          if (ChildNode != null)
          {
            // Text that is not a boolean string falls back to false instead of aborting the load.
            // Example: "True" and "false" parse, while "1" throws and gives false.
            try
            {
              scheduleItem.DeleteOriginFile = Convert.ToBoolean(ChildNode.InnerText);
            }
            catch
            {
              scheduleItem.DeleteOriginFile = false;
            }
          }

          ChildNode = taskNode.SelectSingleNode("ReplaceIfFileExistsOnDestination");
          if (ChildNode != null)
          {
            try
            {
              scheduleItem.ReplaceExistingDestinationFile = Convert.ToBoolean(ChildNode.InnerText);
            }
            catch
            {
              scheduleItem.ReplaceExistingDestinationFile = false;
            }
          }

          // A task whose path is empty, or whose path element is missing, is dropped. SaveSchedule
          // still writes such items, so they vanish on the next load.
          if (scheduleItem.OriginFilePath != "" && scheduleItem.DestinationFilePath != "")
          {
            scheduleItems.Add(scheduleItem);
          }
        }
      }
    }

    public void SaveSchedule(string filePath)
    {
      // Save Settings to Xml-File
      XmlDocument doc = new XmlDocument();

      XmlNode rootNode = doc.CreateNode(XmlNodeType.Element, "iVATDistributionSchedule", "");
      doc.AppendChild(rootNode);

      for (int i = 0; i < scheduleItems.Count; i++)
      {
        XmlNode taskNode = doc.CreateNode(XmlNodeType.Element, "Task", "");
        rootNode.AppendChild(taskNode);

        iVATDistributionScheduleItem scheduleItem = (iVATDistributionScheduleItem)scheduleItems[i];
        
        XmlNode originNode = doc.CreateNode(XmlNodeType.Element, "OriginFilePath", "");
        originNode.InnerText = scheduleItem.OriginFilePath;
        taskNode.AppendChild(originNode);

        XmlNode destinationNode = doc.CreateNode(XmlNodeType.Element, "DestinationFilePath", "");
        destinationNode.InnerText = scheduleItem.DestinationFilePath;
        taskNode.AppendChild(destinationNode);

        XmlNode deleteOriginNode = doc.CreateNode(XmlNodeType.Element, "DeleteOriginFile", "");
        deleteOriginNode.InnerText = scheduleItem.DeleteOriginFile.ToString();
        taskNode.AppendChild(deleteOriginNode);

        XmlNode replaceIfExists = doc.CreateNode(XmlNodeType.Element, "ReplaceIfFileExistsOnDestination", "");
        replaceIfExists.InnerText = scheduleItem.ReplaceExistingDestinationFile.ToString();
        taskNode.AppendChild(replaceIfExists);
      }
      // Overwrites any existing file at filePath.
      doc.Save(filePath);
    }
    #endregion
  }

  /// <summary>
  /// Paths default to empty strings and both flags to false, and LoadSchedule keeps these defaults
  /// when an element is absent.
  /// </summary>
  public class iVATDistributionScheduleItem
  {
    private string originFilePath = "";
    private string destinationFilePath = "";
    private bool deleteOriginFile = false;
    private bool replaceExistingDestinationFile = false;

    public string OriginFilePath
    {
      get { return originFilePath; }
      set { originFilePath = value; }
    }

    public string DestinationFilePath
    {
      get { return destinationFilePath; }
      set { destinationFilePath = value; }
    }

    public bool DeleteOriginFile
    {
      get { return deleteOriginFile; }
      set { deleteOriginFile = value; }
    }

    public bool ReplaceExistingDestinationFile
    {
      get { return replaceExistingDestinationFile; }
      set { replaceExistingDestinationFile = value; }
    }
  }
}
