/*
 * Plain row of an id, a name and raw image bytes.
 */
namespace pelsaZo.Domain {   
    public class BroselowColorModel {        
        public decimal Id { get; set; }
        public string Name { get; set; }
        public byte[] ColorImage { get; set; }
     }
}
