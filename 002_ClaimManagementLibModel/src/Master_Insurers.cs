/*
 * Insurer master row with an auto-incremented ID and Name, Address and EmailID fields of up to 50
 * characters each; its validation lives in the partial class under ModelExtend.
 */
using ServiceStack.DataAnnotations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClaimManagementLib.Model
{
    public partial class Master_Insurers
    {
        public Master_Insurers()
        {
            this.Claim_Details = new HashSet<Claim_Details>();
        }

        [Key]
        [AutoIncrement]
        public long ID { get; set; }

        [StringLength(50)]
        public string Name { get; set; }

        [StringLength(50)]
        public string Address { get; set; }

        [StringLength(50)]
        public string EmailID { get; set; }

        /// <summary>
        /// Claims linked through Claim_Details.Insurers_Id; [Ignore] keeps OrmLite from treating
        /// this as a column.
        /// </summary>
        [Ignore]
        public virtual ICollection<Claim_Details> Claim_Details { get; set; }
    }
}
