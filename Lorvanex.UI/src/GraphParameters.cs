namespace Lorvanex.UI
{
  /// <summary>Some common parameters of graphs<br/>RU 'ИзмерительВС'</summary>
  public static class GraphParameters
  {
    /// <summary>Фильтр загрузки сигнала <br/>RU 'ਫ߳'</summary>
    public static readonly string SIGNAL_LOAD_FILTER = "txt files (*.txt)|*.txt";
    /// <summary>Фильтр выгрузки сигнала <br/>RU 'ਫߵ'</summary>
    public static readonly string SIGNAL_SAVE_FILTER = "txt&png||txt files (*.txt)|*.txt|png files (*.png)|*.png";
    /// <summary>Фильтр сохранения данных <br/>RU 'ਓ਍'</summary>
    public static readonly string LIVEDATA_SAVE_FILTER = "csv&png||csv files (*.csv)|*.csv|png files (*.png)|*.png";
  }
}
