/*
 * Model master row with an auto-incremented ID and a Name of up to 50 characters; its
 * Claim_Details collection is the other side of the optional ModalID link.
 */
using ServiceStack.DataAnnotations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClaimManagementLib.Model
{
    public class Master_Modal
    {
        public Master_Modal()
        {
            this.Claim_Details = new HashSet<Claim_Details>();
        }

        [Key]
        [AutoIncrement]
        public long ID { get; set; }

        [StringLength(50)]
        public string Name { get; set; }

        [Ignore]
        public virtual ICollection<Claim_Details> Claim_Details { get; set; }
    }
}
