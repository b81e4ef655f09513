/*
 * EF Core context over a SQLite file that stores projects and display templates, plus a static
 * factory that opens the context and creates the schema on first use.
 */
using jalnoRo.DbModel.Models;
using Microsoft.EntityFrameworkCore;
using System.IO;

namespace jalnoRo.DbModel
{
    /// <summary>
    /// 本地数据库(SQLite)
    /// </summary>
    public class LocalDbContext : DbContext
    {
        public DbSet<TB_MAGER_PROJECT> MagerProjects { get; set; }
        public DbSet<TB_DISPLAY_TEMPLATE> DisplayTemplates { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The path is read each time a context configures itself, so a changed DbFilePath
            // applies to contexts created afterwards.
            optionsBuilder.UseSqlite("Data Source=" + DALFactory.DbFilePath);
        }
    }

    /// <summary>
    /// 数据访问工厂
    /// </summary>
    public static class DALFactory
    {
        /// <summary>
        /// 本地数据库文件，默认在工作目录
        /// </summary>
        public static string DbFilePath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "jalnoRo.db");

        /// <summary>
        /// 创建本地数据库访问对象，首次使用时建库
        /// </summary>
        public static LocalDbContext CreateLocalDbDAL()
        {
            var db = new LocalDbContext();
            // EnsureCreated builds the tables only when the database does not exist; it never
            // alters an existing schema. The caller owns and must dispose the returned context.
            db.Database.EnsureCreated();
            return db;
        }
    }
}
