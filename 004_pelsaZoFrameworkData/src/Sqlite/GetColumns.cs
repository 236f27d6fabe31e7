namespace pelsaZo.Framework.Data.Sqlite
{
    public class GetColumns
    {
        public int Cid { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public int NotNull { get; set; }
        public int Pk { get; set; }
      
    }
}
