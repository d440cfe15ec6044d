/*
 * Keeps one user's tree view state in a file named after the login in the application startup
 * folder: checked object ids, expanded group ids, alarm ids, filter paths and zone uids. The
 * constructor loads that file when it exists and otherwise starts with empty lists. SaveInfo first
 * refreshes the checked and expanded ids from a TreeView, then writes the whole object with
 * DataContractSerializer. Load and save errors go to MainForm.OnError instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.IO;
using FM_Library;

namespace ZenlaTor
{
  [Serializable()]
  public class UserLoginInfoClass
  {
    public String Login;
    public List<Int64> CheckedObjectsId;
    public List<Int64> ExpandedGroupId;
    public List<Int64> CheckedAlarmsId;
    /// <summary>
    /// The constructor's new-file branch does not assign this list, so it relies on this
    /// initializer.
    /// </summary>
    public List<Int64> agroZonesUids = new List<long>();
    public List<String> FiltersPath;
    private String FileName;

    public UserLoginInfoClass(String UserLogin)
    {
      // For login "ivan" this gives StartupPath\ivan.uif.
      String UIF_FileName = Application.StartupPath + "\\" + UserLogin + ".uif";
      if (File.Exists(UIF_FileName))
      {
        LoadInfo(UIF_FileName, UserLogin);
      }
      else
      {
        FileName = UIF_FileName;
        Login = UserLogin;
        CheckedObjectsId = new List<Int64>();
        CheckedAlarmsId = new List<Int64>();
        ExpandedGroupId = new List<Int64>();
        FiltersPath = new List<String>();
      }
    }

    public void SaveInfo(TreeView view)
    {
      try
      {
        FillCheckedObjectsList(view);
        // FileMode.Create replaces any earlier contents of the file.
        using (FileStream fs = new FileStream(FileName, FileMode.Create))
        {
          DataContractSerializer serializer = new DataContractSerializer(typeof(UserLoginInfoClass));
          serializer.WriteObject(fs, this);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e);
      }
    }
    private void LoadInfo(String filename, String UserLogin)
    {
      try
      {
        UserLoginInfoClass ObjInfo;
        using (FileStream fs = new FileStream(filename, FileMode.Open))
        {
          DataContractSerializer serializer = new DataContractSerializer(typeof(UserLoginInfoClass));
          ObjInfo = (UserLoginInfoClass)serializer.ReadObject(fs);
        }

        // FileName is taken from the filename argument, not from the file's contents, so saving
        // goes back to the file that was loaded.
        Login = ObjInfo.Login;
        FileName = filename;

        CheckedObjectsId     = ObjInfo.CheckedObjectsId;
        CheckedAlarmsId      = ObjInfo.CheckedAlarmsId;
        ExpandedGroupId      = ObjInfo.ExpandedGroupId;
        FiltersPath          = ObjInfo.FiltersPath;
        agroZonesUids        = ObjInfo.agroZonesUids;
        

        // DataContractSerializer does not run field initializers or constructors, so a member
        // missing from the file comes back null and is replaced here.
        if (CheckedObjectsId == null) CheckedObjectsId = new List<Int64>();
        if (CheckedAlarmsId == null) CheckedAlarmsId = new List<Int64>();
        if (ExpandedGroupId == null) ExpandedGroupId = new List<Int64>();
        if (FiltersPath == null) FiltersPath = new List<String>();
        if (agroZonesUids == null) agroZonesUids = new List<long>();
      }
      catch (Exception e)
      {
        // On a read failure every list is reset to an empty list.
        MainForm.OnError(e);

        FileName = Application.StartupPath + "\\" + UserLogin + ".uif";
        Login = UserLogin;
        CheckedObjectsId = new List<Int64>();
        CheckedAlarmsId = new List<Int64>();
        ExpandedGroupId = new List<Int64>();
        FiltersPath = new List<String>();
        agroZonesUids = new List<long>();
      }
    }

    /// <summary>
    /// Walks only two levels. Top-level nodes are read as groups and their direct children as
    /// objects, and deeper nodes are ignored.
    /// </summary>
    private void FillCheckedObjectsList(TreeView view)
    {
      try
      {
        // Cleared first so the lists hold only the current tree's state; alarm ids and filter
        // paths are kept as they are.
        CheckedObjectsId.Clear();
        ExpandedGroupId.Clear();

        foreach (TreeNode n1 in view.Nodes)
        {
          if (n1.IsExpanded)
          {
            try
            {
              // A Tag that is null or of another type throws here, and that group is left out.
              ExpandedGroupId.Add(((fmObjectGroup)n1.Tag).Uid);
            }
            catch
            {
              // В данной группе нет объектов мониторинга
            }
          }

          foreach (TreeNode n2 in n1.Nodes)
          {
            try
            {
              if (n2.Checked)
              {
                // A child whose Tag is not an fmObject is skipped the same way.
                CheckedObjectsId.Add(((fmObject)n2.Tag).Uid);
              }
            }
            catch
            {
              // объект или группа удалили
            }
          }
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e);
      }
    }
  }
}
