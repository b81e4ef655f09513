/*
 * Tests ProjectBLL's project and template storage against a SQLite file in a new temporary folder
 * for each test. The constructor points the static DALFactory.DbFilePath at that folder before any
 * BLL call. Dispose releases pooled SQLite connections and then deletes the folder. Projects are
 * unique by name and addressed by the Id read back from the list. Templates behave the same way,
 * except that their list leaves out the JSON. The last test saves a layout read from a device and
 * checks that the reopened project rebuilds the same screen.
 */
using jalnoRo.Common.EnumFiles;
using jalnoRo.DbModel;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace jalnoRo.Tests
{
    /// <summary>
    /// Local projects and templates (ProjectBLL over the SQLite file of DALFactory), one fresh database per test.
    /// </summary>
    public class ProjectBllTests : IDisposable
    {
        /// <summary>
        /// A GUID makes the folder unique per test, so no test sees another's database.
        /// </summary>
        private readonly string folder;
        private readonly ProjectBLL bll = new ProjectBLL();

        public ProjectBllTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "jalnoRoDb_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // DbFilePath is static, so it must be set before the BLL opens the database; each test
            // instance sets its own path.
            DALFactory.DbFilePath = Path.Combine(folder, "local.db");
        }

        public void Dispose()
        {
            // Pooled connections can keep local.db open and make the folder delete fail, so
            // ClearAllPools closes them first. A delete that still throws IOException is ignored,
            // so it does not fail the test.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Every project shares template T1/tid, module type 3 and the same JSON; only the name and
        /// IP vary. PreviewData is built from the name (North gives png-North), so a read-back can
        /// be matched to its project.
        /// </summary>
        private static JalnoRoProject Project(string name, string ip)
        {
            return new JalnoRoProject
            {
                ProjectName = name,
                TemplateName = "T1",
                TemplateId = "tid",
                ModuleType = 3,
                DeviceIp = ip,
                ScreenJson = "{\"TileConfig\":{\"ScreenType\":3}}",
                PreviewData = "png-" + name
            };
        }

        [Fact]
        public void NewUser_StartsWithAnEmptyListAndTheDatabaseFileIsCreated()
        {
            // A fresh path yields success with an empty list, and the file exists after this first
            // call.
            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.GetLocalProjectList(out List<JalnoRoProject> projects));
            Assert.Empty(projects);
            Assert.True(File.Exists(DALFactory.DbFilePath));
            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.ReadDbInfo());
        }

        [Fact]
        public void AddedProjects_AreListedAndReadBackById_ADuplicateNameIsRefused()
        {
            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.AddProject(Project("North", "127.0.0.1")));
            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.AddProject(Project("South", "127.0.0.2")));
            // The third add reuses the name North with a new IP and is refused, so uniqueness is
            // by name alone.
            Assert.Equal(EErrorCode.jalnoro_sys_error_already_exist, bll.AddProject(Project("North", "127.0.0.9")));

            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.GetLocalProjectList(out List<JalnoRoProject> projects));
            // Names are sorted before comparing, since list order is not part of what is checked.
            Assert.Equal(new[] { "North", "South" }, projects.Select(p => p.ProjectName).OrderBy(n => n).ToArray());

            // The Id is taken from the list because AddProject does not hand one back.
            string southId = projects.Single(p => p.ProjectName == "South").Id;
            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.GetLocalProjectById(southId, out JalnoRoProject south));
            Assert.Equal("127.0.0.2", south.DeviceIp);
            Assert.Equal("T1", south.TemplateName);
            Assert.Equal("tid", south.TemplateId);
            Assert.Equal(3, south.ModuleType);
            Assert.Equal("{\"TileConfig\":{\"ScreenType\":3}}", south.ScreenJson);
            Assert.Equal("png-South", south.PreviewData);
        }

        [Fact]
        public void EditProject_ChangesTheStoredProject_RefusesAnotherProjectsNameAndAnUnknownId()
        {
            bll.AddProject(Project("North", "127.0.0.1"));
            bll.AddProject(Project("South", "127.0.0.2"));
            bll.GetLocalProjectList(out List<JalnoRoProject> projects);
            JalnoRoProject north = projects.Single(p => p.ProjectName == "North");

            north.ProjectName = "North 2";
            north.DeviceIp = "127.0.0.3";
            north.ScreenJson = "{}";
            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.EditProject(north));
            bll.GetLocalProjectById(north.Id, out JalnoRoProject read);
            Assert.Equal("North 2", read.ProjectName);
            Assert.Equal("127.0.0.3", read.DeviceIp);
            Assert.Equal("{}", read.ScreenJson);

            // Renaming to a name another project holds is refused. An Id matching no row gives
            // not_find even with a free name.
            north.ProjectName = "South";
            Assert.Equal(EErrorCode.jalnoro_sys_error_already_exist, bll.EditProject(north));
            Assert.Equal(EErrorCode.jalnoro_sys_error_not_find, bll.EditProject(new JalnoRoProject { Id = "none", ProjectName = "X" }));
        }

        [Fact]
        public void DeletedProject_IsNotFoundAnymore()
        {
            bll.AddProject(Project("North", "127.0.0.1"));
            bll.AddProject(Project("South", "127.0.0.2"));
            bll.GetLocalProjectList(out List<JalnoRoProject> projects);
            string id = projects.Single(p => p.ProjectName == "North").Id;

            // After a delete, both the lookup and a second delete give not_find, while the other
            // project remains.
            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.DeleteProject(id));
            Assert.Equal(EErrorCode.jalnoro_sys_error_not_find, bll.GetLocalProjectById(id, out _));
            Assert.Equal(EErrorCode.jalnoro_sys_error_not_find, bll.DeleteProject(id));
            bll.GetLocalProjectList(out projects);
            Assert.Equal("South", Assert.Single(projects).ProjectName);
        }

        [Fact]
        public void Templates_AreSavedListedByKeywordReadAsJsonAndDeleted()
        {
            var first = new JalnoRoTemplate { TemplateName = "Stadium 16x9", ModuleType = 1, ScreenJson = "{\"a\":1}", PreviewData = "p1" };
            var second = new JalnoRoTemplate { TemplateName = "Mall 4x3", ModuleType = 3, ScreenJson = "{\"b\":2}", PreviewData = "p2" };
            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.SaveTemplate(first, out string firstId));
            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.SaveTemplate(second, out string secondId));
            Assert.NotEqual(firstId, secondId);

            // A null keyword lists every template. Listed templates carry an empty ScreenJson, so
            // the JSON has to be fetched by Id.
            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.GetLocalTemplateList(null, out List<JalnoRoTemplate> all));
            Assert.Equal(2, all.Count);
            Assert.All(all, t => Assert.Equal(string.Empty, t.ScreenJson));

            // The keyword Mall matches only the second template's name.
            bll.GetLocalTemplateList("Mall", out List<JalnoRoTemplate> found);
            JalnoRoTemplate mall = Assert.Single(found);
            Assert.Equal(secondId, mall.Id);
            Assert.Equal(3, mall.ModuleType);
            Assert.Equal("p2", mall.PreviewData);

            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.GetLocalTemplateJsonById(secondId, out string json));
            Assert.Equal("{\"b\":2}", json);

            Assert.Equal(EErrorCode.jalnoro_sys_success, bll.DeleteTemplate(secondId));
            Assert.Equal(EErrorCode.jalnoro_sys_error_not_find, bll.GetLocalTemplateJsonById(secondId, out _));
            Assert.Equal(EErrorCode.jalnoro_sys_error_not_find, bll.DeleteTemplate(secondId));
            bll.GetLocalTemplateList(null, out all);
            Assert.Equal(firstId, Assert.Single(all).Id);
        }

        [Fact]
        public void SaveTemplate_UnderAnExistingName_GivesAlreadyExist()
        {
            bll.SaveTemplate(new JalnoRoTemplate { TemplateName = "Stadium", ScreenJson = "{}" }, out _);
            Assert.Equal(EErrorCode.jalnoro_sys_error_already_exist,
                bll.SaveTemplate(new JalnoRoTemplate { TemplateName = "Stadium", ScreenJson = "{\"x\":1}" }, out string newId));
            // A refused save sets the out Id to an empty string.
            Assert.Equal(string.Empty, newId);
        }

        [Fact]
        public void ProjectSavedFromADevice_OpensToTheSameScreen()
        {
            // read the layout from the device, save it as MainMenuVm.SaveProject does, open it as OpenProjectVm does
            using (ScreenDevice.DeviceServer device = StandInHost.StartDevice())
            {
                JalnoRoSign read = new JalnoRoSign();
                Uri uri = new Uri(device.Url);
                read.GetScreenConnection().SetConnection(uri.Host, uri.Port);
                // The layout is put into the screen config as TileConfig before serializing.
                // ModuleType comes from the built screen's model type.
                var layout = MainHttpMethod.Instance.GetLayoutSetting(read).Result.ReturnData;
                read.GetScreenConfig().TileConfig = layout.Layout;
                Assert.Equal(EErrorCode.Success, read.ReadScreenStructure(layout));
                Assert.Equal(EErrorCode.jalnoro_sys_success, bll.AddProject(new JalnoRoProject
                {
                    ProjectName = "Device",
                    DeviceIp = uri.Host,
                    ModuleType = (int)read.GetScreenInfo().ModelType,
                    ScreenJson = jalnoRo.Common.SerializerHelper.SerializeToString(read.GetScreenConfig(), false)
                }));

                bll.GetLocalProjectList(out List<JalnoRoProject> projects);
                Assert.Equal(EErrorCode.jalnoro_sys_success, bll.GetLocalProjectById(Assert.Single(projects).Id, out JalnoRoProject saved));
                JalnoRoSign opened = new JalnoRoSign();
                // The saved JSON goes through GetTileConfigFromJsonTemplate to give a layout that
                // ReadScreenStructure accepts. Matching hub and module counts, with 64 modules,
                // show the round trip kept the screen.
                Assert.Equal(EErrorCode.Success, opened.GetTileConfigFromJsonTemplate(saved.ScreenJson, out var config));
                Assert.Equal(EErrorCode.Success, opened.ReadScreenStructure(config));
                Assert.Equal(read.GetScreenInfo().ModuleInfoList.Count, opened.GetScreenInfo().ModuleInfoList.Count);
                Assert.Equal(read.GetScreenInfo().HubInfoList.Count, opened.GetScreenInfo().HubInfoList.Count);
                Assert.Equal(64, opened.GetScreenInfo().ModuleInfoList.Count);
            }
        }
    }
}
