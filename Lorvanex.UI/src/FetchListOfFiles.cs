/*
 * Collects the names of the files in the _Logs folder beside the assembly, and creates that folder
 * if it is missing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lorvanex.UI
{
  /// <summary>Подгружает из папки имена файлов. </summary>
  public class FetchListOfFiles : List<string>
  {
    private readonly string path;

    /// <summary> Конструктор </summary>
    public FetchListOfFiles()
    {
      path = FileHelper.AssemblyDirectory + "\\_Logs\\";
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }

      var directoryinfo = new DirectoryInfo(path);
      // Only top-level files are listed, sorted by name in descending order, not by date.
      foreach (FileInfo file in directoryinfo.GetFiles("*.*", SearchOption.TopDirectoryOnly).OrderByDescending(f => f.Name))
      {
        Add(file.Name);
      }
    }
  }
}
