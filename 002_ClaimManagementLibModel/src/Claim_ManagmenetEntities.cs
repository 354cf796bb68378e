/*
 * Entity Framework context for the claim database, with one DbSet per table. OnModelCreating sets
 * non-Unicode text columns, decimal precision for the Claim_Details fees and rates, and optional
 * one-to-many links from insurers and models to claims. Both constructors overwrite the connection
 * string after base construction, so the string that is finally used comes from the code or from
 * the caller.
 */
using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClaimManagementLib.Model
{
    public class Claim_ManagmenetEntities : DbContext
    {
        /// <summary>
        /// Resolves the named connection entry first, then replaces its connection string with a
        /// file path under the application base directory, so the database file is expected at
        /// Data\ClaimManagement.db in that directory.
        /// </summary>
        public Claim_ManagmenetEntities()
            : base("name=Claim_ManagmenetEntities")
        {
          base.Database.Connection.ConnectionString = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "Data\\ClaimManagement.db;Password=DB_PASSWORD_PLACEHOLDER";
        }

        /// <summary>
        /// Calls the parameterless DbContext constructor, which picks a connection by convention,
        /// then swaps in the caller's string; Conn must be a full connection string, not a name=...
        /// reference.
        /// </summary>
        public Claim_ManagmenetEntities(string Conn)
        {
            base.Database.Connection.ConnectionString = Conn;
        }

        public virtual DbSet<Master_Settings> Master_Settings { get; set; }
        public virtual DbSet<Claim_Details> Claim_Details { get; set; }
        public virtual DbSet<Master_Claim_Particulars> Master_Claim_Particulars { get; set; }
        public virtual DbSet<Master_ClaimType> Master_ClaimType { get; set; }
        public virtual DbSet<Master_Insurers> Master_Insurers { get; set; }
        public virtual DbSet<Master_Modal> Master_Modal { get; set; }
        public virtual DbSet<Valuation_Details> Valuation_Details { get; set; }
        public virtual DbSet<Valuation_Labours> Valuation_Labours { get; set; }
        public virtual DbSet<Valuation_Particulars> Valuation_Particulars { get; set; }
        public virtual DbSet<Valuation_Photo> Valuation_Photo { get; set; }

        /// <summary>
        /// IsUnicode(false) maps each listed string property to a non-Unicode column type.
        /// HasPrecision(p, s) allows p digits in total, with s of them after the decimal point.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.NatureofAccident)
                .IsUnicode(false);

            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.Surveyor_Comments)
                .IsUnicode(false);

            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.Damage_Descriptions)
                .IsUnicode(false);

            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.Remarks)
                .IsUnicode(false);

            // Precision 13,2 gives Valuation_Fee up to 11 integer digits, for example
            // 99,999,999,999.99.
            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.Valuation_Fee)
                .HasPrecision(13, 2);

            // Precision 10,2 leaves 8 integer digits: 12345678.99 fits, but 123456789.00 does not.
            // The same limit applies to each fee and rate property configured below.
            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.DA_Fee)
                .HasPrecision(10, 2);

            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.Conveyance_Fee)
                .HasPrecision(10, 2);

            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.Photo_Fee)
                .HasPrecision(10, 2);

            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.Service_Tax_Fee)
                .HasPrecision(10, 2);

            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.Tax_Rate)
                .HasPrecision(10, 2);

            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.Photo_Rate)
                .HasPrecision(10, 2);

            modelBuilder.Entity<Claim_Details>()
                .Property(e => e.Conveyance_Rate)
                .HasPrecision(10, 2);

            modelBuilder.Entity<Master_Claim_Particulars>()
                .Property(e => e.EnableFilter)
                .IsUnicode(false);

            modelBuilder.Entity<Master_ClaimType>()
                .Property(e => e.Assessment_Type)
                .IsUnicode(false);
              
            // One insurer has many claims, and WithOptional lets Claim_Details.Insurers_Id be
            // null, so a claim can exist without an insurer.
            modelBuilder.Entity<Master_Insurers>()
                .HasMany(e => e.Claim_Details)
                .WithOptional(e => e.Master_Insurers)
                .HasForeignKey(e => e.Insurers_Id);

            // The same optional one-to-many link, from a model to its claims through ModalID.
            modelBuilder.Entity<Master_Modal>()
                .HasMany(e => e.Claim_Details)
                .WithOptional(e => e.Master_Modal)
                .HasForeignKey(e => e.ModalID);
            
            modelBuilder.Entity<Master_Modal>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<Master_Settings>()
                .Property(e => e.LetterHeadLeftText)
                .IsUnicode(false);

            modelBuilder.Entity<Master_Settings>()
                .Property(e => e.LetterHeadRightText)
                .IsUnicode(false);

            modelBuilder.Entity<Master_Settings>()
                .Property(e => e.EmailSMTPServer)
                .IsUnicode(false);

            modelBuilder.Entity<Master_Settings>()
                .Property(e => e.mailFrom)
                .IsUnicode(false);

            modelBuilder.Entity<Master_Settings>()
                .Property(e => e.EmailUserName)
                .IsUnicode(false);

            modelBuilder.Entity<Master_Settings>()
                .Property(e => e.EmailPassword)
                .IsUnicode(false);

            modelBuilder.Entity<Valuation_Labours>()
                .Property(e => e.Details)
                .IsUnicode(false);

            modelBuilder.Entity<Valuation_Particulars>()
                .Property(e => e.Particular)
                .IsUnicode(false);
        }
    }
}
