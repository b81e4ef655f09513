/*
 * Provides local database access for projects and display templates. Each public method creates
 * its own DAL through DALFactory.CreateLocalDbDAL inside a using block, runs one lookup or change,
 * maps between the TB_ row types and the JalnoRo objects, and reports the outcome as an EErrorCode
 * instead of throwing. Out parameters are assigned before the try, so callers always receive an
 * assigned value and must check the returned code before trusting it. Not-found and duplicate-name
 * cases return early from inside the using block, so the DAL is still disposed and SaveChanges is
 * never reached. No state is kept between calls.
 */
using jalnoRo.Common.EnumFiles;
using jalnoRo.DbModel;
using jalnoRo.DbModel.Models;
using jalnoRo.ScreenModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace jalnoRo.ScreenModel
{
    /// <summary>
    /// 工程管理业务层
    /// </summary>
    public class ProjectBLL
    {
        /// <summary>
        /// 获取工程列表
        /// </summary>
        /// <param name="projectList"></param>
        /// <returns></returns>
        public EErrorCode GetLocalProjectList(out List<JalnoRoProject> projectList)
        {
            EErrorCode result = EErrorCode.jalnoro_sys_error_fail;
            // Created before the try so the out parameter is assigned on every path; if the query
            // throws, the caller gets an empty list together with the exception code.
            projectList = new List<JalnoRoProject>();
            try
            {
                using (var localDbDAL = DALFactory.CreateLocalDbDAL())
                {
                    // ToList loads every project row, including the large SCREEN_JSON and
                    // PREVIEW_DATA columns, into memory before mapping; there is no filter or
                    // ordering.
                    var projectDtoList = localDbDAL.MagerProjects.ToList();
                    foreach (var m in projectDtoList)
                    {
                        // UPDATE_TIME is not copied, so callers of this list cannot see when a
                        // project was last saved.
                        projectList.Add(new JalnoRoProject
                        {
                            Id = m.Id,
                            ProjectName = m.PROJECT_NAME,
                            TemplateName = m.TEMPLATE_NAME,
                            TemplateId = m.TEMPLATE_ID,
                            ModuleType = m.MODULE_TYPE,
                            DeviceIp = m.DEVICE_IP,
                            ScreenJson = m.SCREEN_JSON,
                            PreviewData = m.PREVIEW_DATA
                        });
                    }
                }
                // Success is set only after the using block has disposed the DAL, so a failure
                // during disposal also ends in the exception code.
                result = EErrorCode.jalnoro_sys_success;
            }
            catch (Exception ex)
            {
                // Any exception from DAL creation, the query or the mapping ends here; the
                // exception detail is not passed back to the caller, only the code.
                result = EErrorCode.jalnoro_sys_error_exception;
            }
            return result;
        }

        /// <summary>
        /// 获取模板列表
        /// </summary>
        /// <param name="keyWord"></param>
        /// <param name="templateList"></param>
        /// <returns></returns>
        public EErrorCode GetLocalTemplateList(string keyWord,out List<JalnoRoTemplate> templateList)
        {
            EErrorCode result = EErrorCode.jalnoro_sys_error_fail;
            templateList = new List<JalnoRoTemplate>();
            try
            {
                using (var localDbDAL = DALFactory.CreateLocalDbDAL())
                {
                    // Starts from an always-true predicate so that a null or empty keyword returns
                    // every template.
                    System.Linq.Expressions.Expression<Func<TB_DISPLAY_TEMPLATE, bool>> expression = w => true;
                    if (!string.IsNullOrEmpty(keyWord))
                    {
                        // Replaces the predicate with a substring match on the name, so the
                        // keyword "led" matches a template named "led_wall"; the filter is built
                        // as an expression so it can be passed to the query rather than applied
                        // after loading.
                        expression = w => w.TEMPLATE_NAME.Contains(keyWord);
                    }
                    // Whole rows are selected here, so SCREEN_JSON is still read from storage even
                    // though the mapping below drops it.
                    var templateDtoList = localDbDAL.DisplayTemplates.Where(expression).ToList();
                    foreach (var m in templateDtoList)
                    {
                        // ScreenJson is left empty in list results; a caller that needs the layout
                        // data must fetch it separately through GetLocalTemplateJsonById with the
                        // template Id.
                        templateList.Add(new JalnoRoTemplate()
                        {
                            Id = m.Id,
                            ModuleType = m.MODULE_TYPE,
                            TemplateName = m.TEMPLATE_NAME,
                            ScreenJson = string.Empty,//不获取此大字段
                            PreviewData = m.PREVIEW_DATA
                        });
                    }
                }
                result = EErrorCode.jalnoro_sys_success;
            }
            catch (Exception ex)
            {
                result = EErrorCode.jalnoro_sys_error_exception;
            }
            return result;
        }

        /// <summary>
        /// 根据模板Id获取模板Json数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public EErrorCode GetLocalTemplateJsonById(string id, out string jsonData)
        {
            EErrorCode result = EErrorCode.jalnoro_sys_error_fail;
            jsonData = string.Empty;
            try
            {
                using (var localDbDAL = DALFactory.CreateLocalDbDAL())
                {
                    // Looks the template up by Id and takes the first match.
                    var templateDto = localDbDAL.DisplayTemplates.FirstOrDefault(t => t.Id == id);
                    // On a missing Id the method returns early with the not-found code, jsonData
                    // stays empty, and the using block still disposes the DAL.
                    if (templateDto == null)
                    {
                        result = EErrorCode.jalnoro_sys_error_not_find;
                        return result;
                    }
                    // The stored value is passed through as is, so jsonData can be null if the
                    // column holds null even though the code is success.
                    jsonData = templateDto.SCREEN_JSON;
                }
                result = EErrorCode.jalnoro_sys_success;
            }
            catch (Exception ex)
            {
                result = EErrorCode.jalnoro_sys_error_exception;
            }
            return result;
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public EErrorCode DeleteTemplate(string id)
        {
            EErrorCode result = EErrorCode.jalnoro_sys_error_fail;
            try
            {
                using (var localDbDAL = DALFactory.CreateLocalDbDAL())
                {
                    // Deleting a template does not look at projects, so projects that copied this
                    // template's Id into TEMPLATE_ID keep that value.
                    var templateDto = localDbDAL.DisplayTemplates.FirstOrDefault(p => p.Id == id);
                    if (templateDto == null)
                    {
                        result = EErrorCode.jalnoro_sys_error_not_find;
                        return result;
                    }
                    localDbDAL.DisplayTemplates.Remove(templateDto);
                    // Remove only marks the row; SaveChanges writes the deletion to the database.
                    localDbDAL.SaveChanges();
                }
                result = EErrorCode.jalnoro_sys_success;
            }
            catch (Exception ex)
            {
                result = EErrorCode.jalnoro_sys_error_exception;
            }
            return result;
        }

        /// <summary>
        /// 添加工程
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public EErrorCode AddProject(JalnoRoProject project)
        {
            EErrorCode result = EErrorCode.jalnoro_sys_error_fail;
            try
            {
                using (var localDbDAL = DALFactory.CreateLocalDbDAL())
                {
                    // Project names are kept unique only by this exact-equality check before the
                    // insert.
                    var projectDto = localDbDAL.MagerProjects.FirstOrDefault(p => p.PROJECT_NAME == project.ProjectName);
                    if (projectDto != null)
                    {
                        result = EErrorCode.jalnoro_sys_error_already_exist;
                        return result;
                    }
                    // A new Guid string becomes the Id, so any Id set on the incoming project is
                    // ignored; UPDATE_TIME is stamped with local time.
                    localDbDAL.MagerProjects.Add(new TB_MAGER_PROJECT()
                    {
                        Id = Guid.NewGuid().ToString(),
                        PROJECT_NAME=project.ProjectName,
                        TEMPLATE_NAME = project.TemplateName,
                        TEMPLATE_ID = project.TemplateId,
                        MODULE_TYPE = project.ModuleType,
                        DEVICE_IP = project.DeviceIp,
                        SCREEN_JSON = project.ScreenJson,
                        PREVIEW_DATA = project.PreviewData,
                        UPDATE_TIME = DateTime.Now
                    });
                    localDbDAL.SaveChanges();
                }
                result = EErrorCode.jalnoro_sys_success;
            }
            catch (Exception ex)
            {
                // An exception thrown by SaveChanges, for example from a database constraint, also
                // ends here as the exception code.
                result = EErrorCode.jalnoro_sys_error_exception;
            }
            return result;
        }

        /// <summary>
        /// 编辑工程
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public EErrorCode EditProject(JalnoRoProject project)
        {
            EErrorCode result = EErrorCode.jalnoro_sys_error_fail;
            try
            {
                using (var localDbDAL = DALFactory.CreateLocalDbDAL())
                {
                    // The duplicate-name check skips the project's own row, so saving with an
                    // unchanged name passes; because it runs before the existence check, an
                    // unknown Id whose name belongs to another project returns already_exist
                    // rather than not_find.
                    var projectNameDto = localDbDAL.MagerProjects.FirstOrDefault(p => p.PROJECT_NAME== project.ProjectName && p.Id != project.Id);
                    if (projectNameDto != null)
                    {
                        result = EErrorCode.jalnoro_sys_error_already_exist;
                        return result;
                    }
                    var projectDto = localDbDAL.MagerProjects.FirstOrDefault(p => p.Id == project.Id);
                    if(projectDto==null)
                    {
                        result = EErrorCode.jalnoro_sys_error_not_find;
                        return result;
                    }
                    // TemplateName and TemplateId are not updated, so the template link set in
                    // AddProject stays as it was.
                    projectDto.PROJECT_NAME = project.ProjectName;
                    projectDto.MODULE_TYPE = project.ModuleType;
                    projectDto.DEVICE_IP = project.DeviceIp;
                    projectDto.SCREEN_JSON = project.ScreenJson;
                    projectDto.PREVIEW_DATA = project.PreviewData;
                    projectDto.UPDATE_TIME = DateTime.Now;
                    // SaveChanges persists the property changes made to the row loaded above.
                    localDbDAL.SaveChanges();
                }
                result = EErrorCode.jalnoro_sys_success;
            }
            catch (Exception ex)
            {
                result = EErrorCode.jalnoro_sys_error_exception;
            }
            return result;
        }

        /// <summary>
        /// 删除工程
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public EErrorCode DeleteProject(string projectId)
        {
            EErrorCode result = EErrorCode.jalnoro_sys_error_fail;
            try
            {
                using (var localDbDAL = DALFactory.CreateLocalDbDAL())
                {
                    // Deletion is by Id only; a missing Id returns the not-found code without
                    // changing anything.
                    var projectDto = localDbDAL.MagerProjects.FirstOrDefault(p => p.Id == projectId);
                    if (projectDto == null)
                    {
                        result = EErrorCode.jalnoro_sys_error_not_find;
                        return result;
                    }
                    localDbDAL.MagerProjects.Remove(projectDto);
                    localDbDAL.SaveChanges();
                }
                result = EErrorCode.jalnoro_sys_success;
            }
            catch (Exception ex)
            {
                result = EErrorCode.jalnoro_sys_error_exception;
            }
            return result;
        }

        /// <summary>
        /// 获取工程信息
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="projectDto"></param>
        /// <returns></returns>
        public EErrorCode GetLocalProjectById(string projectId, out JalnoRoProject projectDto)
        {
            EErrorCode result = EErrorCode.jalnoro_sys_error_fail;
            // Allocated before the try so that a not-found or failing lookup hands back an empty
            // JalnoRoProject instead of null; callers must check the result code.
            projectDto = new JalnoRoProject();
            try
            {
                using (var localDbDAL = DALFactory.CreateLocalDbDAL())
                {
                    var magerProjectDto = localDbDAL.MagerProjects.FirstOrDefault(p => p.Id == projectId);
                    if (magerProjectDto == null)
                    {
                        result = EErrorCode.jalnoro_sys_error_not_find;
                        return result;
                    }
                    // Fields are copied one by one into the object allocated above; UPDATE_TIME is
                    // not carried over.
                    projectDto.Id = magerProjectDto.Id;
                    projectDto.ProjectName = magerProjectDto.PROJECT_NAME;
                    projectDto.TemplateName = magerProjectDto.TEMPLATE_NAME;
                    projectDto.TemplateId = magerProjectDto.TEMPLATE_ID;
                    projectDto.ModuleType = magerProjectDto.MODULE_TYPE;
                    projectDto.DeviceIp = magerProjectDto.DEVICE_IP;
                    projectDto.ScreenJson = magerProjectDto.SCREEN_JSON;
                    projectDto.PreviewData = magerProjectDto.PREVIEW_DATA;
                }
                result = EErrorCode.jalnoro_sys_success;
            }
            catch (Exception ex)
            {
                result = EErrorCode.jalnoro_sys_error_exception;
            }
            return result;
        }

        /// <summary>
        /// 保存模板
        /// </summary>
        /// <param name="template"></param>
        /// <param name="newId"></param>
        /// <returns></returns>
        public EErrorCode SaveTemplate(JalnoRoTemplate template,out string newId)
        {
            EErrorCode result = EErrorCode.jalnoro_sys_error_fail;
            newId = string.Empty;
            try
            {
                using (var localDbDAL = DALFactory.CreateLocalDbDAL())
                {
                    // Template names are kept unique by this exact-equality check; an existing
                    // name returns already_exist and newId stays empty.
                    var localTemplateDto = localDbDAL.DisplayTemplates.FirstOrDefault(t => t.TEMPLATE_NAME == template.TemplateName);
                    if (localTemplateDto != null)
                    {
                        result = EErrorCode.jalnoro_sys_error_already_exist;
                        return result;
                    }
                    // newId is assigned before SaveChanges, so if saving throws the caller still
                    // holds a Guid for a row that was never stored; use newId only when the result
                    // is success.
                    newId = Guid.NewGuid().ToString();
                    localDbDAL.DisplayTemplates.Add(new TB_DISPLAY_TEMPLATE()
                    {
                        Id = newId,
                        MODULE_TYPE=template.ModuleType,
                        TEMPLATE_NAME=template.TemplateName,
                        SCREEN_JSON=template.ScreenJson,
                        PREVIEW_DATA=template.PreviewData,
                        UPDATE_TIME=DateTime.Now
                    });
                    // The template row, including the full SCREEN_JSON, is written here in one
                    // save.
                    localDbDAL.SaveChanges();
                }
                result = EErrorCode.jalnoro_sys_success;
            }
            catch (Exception ex)
            {
                result = EErrorCode.jalnoro_sys_error_exception;
            }
            return result;
        }

        /// <summary>
        /// 测试读取数据库信息
        /// </summary>
        /// <returns></returns>
        public EErrorCode ReadDbInfo()
        {
            EErrorCode result = EErrorCode.jalnoro_sys_error_fail;
            try
            {
                using (var localDbDAL = DALFactory.CreateLocalDbDAL())
                {
                    // Count makes the DAL query the template table, so success means the database
                    // could be opened and queried, not that any templates exist; an empty table
                    // still gives success.
                    var count = localDbDAL.DisplayTemplates.Count();//1.模板
                }
                result = EErrorCode.jalnoro_sys_success;
            }
            catch (Exception ex)
            {
                // A failure to create the DAL or to run the count, for example a missing or
                // unreadable database, is reported as the exception code.
                result = EErrorCode.jalnoro_sys_error_exception;
            }
            return result;
        }
    }
}
