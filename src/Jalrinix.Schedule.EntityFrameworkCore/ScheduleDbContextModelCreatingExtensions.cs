/*
 * Builds the Entity Framework Core model for the schedule module. A single extension method on
 * ModelBuilder maps each schedule, cycle, reminder, work item, label, file, business-type and
 * template entity to its own table. Table names are the configured prefix plus a fixed plural
 * name, and every table uses one shared schema. Both values start from ScheduleDbProperties and
 * can be changed by the caller's options delegate before any table is mapped. Each entity block
 * runs ABP's convention mapping first, then sets column names, required flags and string lengths.
 * Schedules are linked one-to-one to their planning and participant rows; the other id columns are
 * mapped as plain properties here.
 */
using System;
using Jalrinix.AbpExtensions.Users.EntityFrameworkCore;
using Jalrinix.Schedule.ScheduleCycles;
using Jalrinix.Schedule.ScheduleGenerationInstances;
using Jalrinix.Schedule.Schedules;
using Jalrinix.Schedule.ScheduleParticipants;
using Jalrinix.Schedule.SchedulePlannings;
using Jalrinix.Schedule.ScheduleLabels;
using Jalrinix.Schedule.ScheduleRemindConfigs;
using Jalrinix.Schedule.ScheduleReminds;
using Jalrinix.Schedule.WorkItems;
using Jalrinix.Schedule.WorkItemParticipants;
using Jalrinix.Schedule.WorkItemBusinesses;
using Jalrinix.Schedule.WorkItemLabels;
using Jalrinix.Schedule.WorkItemFiles;
using Jalrinix.Schedule.ScheduleFiles;
using Jalrinix.Schedule.UserBusinessTypes;
using Jalrinix.Schedule.BusinessTypeEntities;
using Jalrinix.Schedule.ScheduleBusinesses;
using Jalrinix.Schedule.ScheduleTemps;
using Jalrinix.Schedule.ScheduleTempUses;
using Microsoft.EntityFrameworkCore;
using Volo.Abp;
using Volo.Abp.EntityFrameworkCore.Modeling;

namespace Jalrinix.Schedule.EntityFrameworkCore;

/// <summary>
/// Static so that its method can be invoked as builder.ConfigureSchedule() on any ModelBuilder.
/// </summary>
public static class ScheduleDbContextModelCreatingExtensions
{
    /// <summary>
    /// Adds every schedule-module mapping to the builder. optionsAction is optional; when it is
    /// null, the prefix and schema from ScheduleDbProperties are used unchanged.
    /// </summary>
    public static void ConfigureSchedule(
        this ModelBuilder builder,
        Action<ScheduleModelBuilderConfigurationOptions>? optionsAction = null)
    {
        // ABP's Check.NotNull throws ArgumentNullException for a null builder, before any options
        // are built or entities registered.
        Check.NotNull(builder, nameof(builder));

        // The defaults are created first so that the delegate below receives them and can override
        // them.
        var options = new ScheduleModelBuilderConfigurationOptions(
            ScheduleDbProperties.DbTablePrefix,
            ScheduleDbProperties.DbSchema
        );

        // The null-conditional call skips the delegate when none was passed. It runs before any
        // entity is configured, so whatever prefix or schema it sets reaches every ToTable call
        // below.
        optionsAction?.Invoke(options);
        
        // Registers the user mapping through ConfigJalrizoUsers with an empty first argument and
        // the name JalrizoUsers, ahead of the schedule entities.
        builder.ConfigJalrizoUsers("", "JalrizoUsers");

        builder.Entity<ScheduleCycle>(b =>
        {
            // The table name is the prefix joined to the literal. For example, a prefix of App
            // with schema sch gives the table sch.AppScheduleCycles; the same pattern repeats for
            // every entity below.
            b.ToTable(options.TablePrefix + "ScheduleCycles",
                options.Schema);
            // ConfigureByConvention maps the ABP base members that the entity implements. Calling
            // it before the explicit property settings lets those later settings win for any
            // property both of them touch.
            b.ConfigureByConvention();
            // nameof keeps each column name equal to its property name, so renaming a property in
            // code also renames its column and needs a migration.
            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleCycle.TenantId));
            // The cron expression is required, and its column is limited to 50 characters.
            b.Property(x => x.Cron).IsRequired().HasMaxLength(50).HasColumnName(nameof(ScheduleCycle.Cron));
            b.Property(x => x.CreateTime).IsRequired().HasColumnName(nameof(ScheduleCycle.CreateTime));
            b.Property(x => x.UserId).HasColumnName(nameof(ScheduleCycle.UserId));
            // ScheduleId is only a required column here; this block declares no relationship to
            // the Schedules table.
            b.Property(x => x.ScheduleId).IsRequired().HasColumnName(nameof(ScheduleCycle.ScheduleId));
        });

        // 配置排程生成实例实体
        builder.Entity<ScheduleGenerationInstance>(b =>
        {
            b.ToTable(options.TablePrefix + "ScheduleGenerationInstances",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleGenerationInstance.TenantId));
            // Both ScheduleId and ScheduleCycleId are required, so an instance row cannot be saved
            // without either id.
            b.Property(x => x.ScheduleId).IsRequired().HasColumnName(nameof(ScheduleGenerationInstance.ScheduleId));
            b.Property(x => x.ScheduleCycleId).IsRequired()
                .HasColumnName(nameof(ScheduleGenerationInstance.ScheduleCycleId));
            b.Property(x => x.CreateTime).IsRequired()
                .HasColumnName(nameof(ScheduleGenerationInstance.CreateTime));
        });

        // 配置排程主表实体
        builder.Entity<ScheduleEntity>(b =>
        {
            b.ToTable(options.TablePrefix + "Schedules",
                options.Schema);
            b.ConfigureByConvention();
            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleEntity.TenantId));
            // Schedule names allow up to 2000 characters, far wider than the 500 allowed for work
            // item names.
            b.Property(x => x.Name).IsRequired().HasMaxLength(2000)
                .HasColumnName(nameof(ScheduleEntity.Name));
            // With no length set, Description maps to the provider's unbounded text type; whether
            // it may be null follows the property's CLR type.
            b.Property(x => x.Description).HasColumnName(nameof(ScheduleEntity.Description));
            b.Property(x => x.UserId).HasColumnName(nameof(ScheduleEntity.UserId));
            b.Property(x => x.CreateTime).IsRequired()
                .HasColumnName(nameof(ScheduleEntity.CreateTime));
            // Status and Priority are required. If they are enums, EF Core stores their underlying
            // numeric value by default.
            b.Property(x => x.Status).IsRequired().HasColumnName(nameof(ScheduleEntity.Status));
            b.Property(x => x.Priority).IsRequired()
                .HasColumnName(nameof(ScheduleEntity.Priority));
            b.Property(x => x.Imei).HasColumnName(nameof(ScheduleEntity.Imei));
            // Declares a one-to-one link where SchedulePlanning is the dependent holding
            // ScheduleId. WithOne() with no argument means SchedulePlanning has no navigation back
            // to the schedule. EF Core gives SchedulePlanning.ScheduleId a unique index, so a
            // schedule can have at most one planning row.
            b.HasOne(x => x.SchedulePlanning).WithOne().HasForeignKey<SchedulePlanning>(x => x.ScheduleId);
            // Uses the same shape for participants. The unique index on
            // ScheduleParticipant.ScheduleId allows at most one participant row per schedule, and
            // the ScheduleParticipant navigation yields a single object, not a collection.
            b.HasOne(x => x.ScheduleParticipant).WithOne().HasForeignKey<ScheduleParticipant>(x => x.ScheduleId);
        });

        // 配置排程参与人实体
        builder.Entity<ScheduleParticipant>(b =>
        {
            // This block adds column details to the dependent side of the one-to-one declared on
            // ScheduleEntity. EF Core merges both blocks into one model, so their order in this
            // method does not matter.
            b.ToTable(options.TablePrefix + "ScheduleParticipants",
                options.Schema);
            b.ConfigureByConvention();
            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleParticipant.TenantId));
            b.Property(x => x.UserId).IsRequired()
                .HasColumnName(nameof(ScheduleParticipant.UserId));
            b.Property(x => x.ScheduleId).IsRequired()
                .HasColumnName(nameof(ScheduleParticipant.ScheduleId));
        });

        // 配置排程计划时间实体
        builder.Entity<SchedulePlanning>(b =>
        {
            // SchedulePlanning is also the dependent of a one-to-one declared on ScheduleEntity,
            // so its ScheduleId is both required and unique.
            b.ToTable(options.TablePrefix + "SchedulePlannings",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(SchedulePlanning.TenantId));
            b.Property(x => x.ScheduleId).IsRequired()
                .HasColumnName(nameof(SchedulePlanning.ScheduleId));
            // None of the four time columns is marked required, so their nullability comes from
            // the CLR types of the properties.
            b.Property(x => x.PlanStartTime).HasColumnName(nameof(SchedulePlanning.PlanStartTime));
            b.Property(x => x.PlanEndTime).HasColumnName(nameof(SchedulePlanning.PlanEndTime));
            b.Property(x => x.ActualStartTime).HasColumnName(nameof(SchedulePlanning.ActualStartTime));
            b.Property(x => x.ActualEndTime).HasColumnName(nameof(SchedulePlanning.ActualEndTime));
        });

        // 配置排程标签实体
        builder.Entity<ScheduleLabel>(b =>
        {
            b.ToTable(options.TablePrefix + "ScheduleLabels",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleLabel.TenantId));
            b.Property(x => x.ScheduleId).IsRequired()
                .HasColumnName(nameof(ScheduleLabel.ScheduleId));
            // Schedule labels are required and capped at 50 characters; work item labels use the
            // same limit.
            b.Property(x => x.Label).IsRequired().HasMaxLength(50)
                .HasColumnName(nameof(ScheduleLabel.Label));
        });

        // 配置排程提醒配置实体
        builder.Entity<ScheduleRemindConfig>(b =>
        {
            b.ToTable(options.TablePrefix + "ScheduleRemindConfigs",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleRemindConfig.TenantId));
            b.Property(x => x.ScheduleId).IsRequired()
                .HasColumnName(nameof(ScheduleRemindConfig.ScheduleId));
            // The reminder rule is required text of at most 200 characters. CreateTime is
            // required, while UserId follows its CLR type.
            b.Property(x => x.RemindRule).IsRequired().HasMaxLength(200)
                .HasColumnName(nameof(ScheduleRemindConfig.RemindRule));
            b.Property(x => x.CreateTime).IsRequired()
                .HasColumnName(nameof(ScheduleRemindConfig.CreateTime));
            b.Property(x => x.UserId).HasColumnName(nameof(ScheduleRemindConfig.UserId));
        });

        // 配置排程提醒实例实体
        builder.Entity<ScheduleRemind>(b =>
        {
            b.ToTable(options.TablePrefix + "ScheduleReminds",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleRemind.TenantId));
            // A reminder row points at its configuration through RemindConfigId rather than at a
            // schedule directly. Every column in this block is required, including Result.
            b.Property(x => x.RemindConfigId).IsRequired()
                .HasColumnName(nameof(ScheduleRemind.RemindConfigId));
            b.Property(x => x.RemindTime).IsRequired().HasColumnName(nameof(ScheduleRemind.RemindTime));
            b.Property(x => x.Type).IsRequired().HasColumnName(nameof(ScheduleRemind.Type));
            b.Property(x => x.UserId).IsRequired().HasColumnName(nameof(ScheduleRemind.UserId));
            b.Property(x => x.Status).IsRequired().HasColumnName(nameof(ScheduleRemind.Status));
            b.Property(x => x.Result).IsRequired().HasColumnName(nameof(ScheduleRemind.Result));
        });

        // 配置工作事项实体
        builder.Entity<WorkItem>(b =>
        {
            b.ToTable(options.TablePrefix + "WorkItems",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(WorkItem.TenantId));
            // Work item names are required and limited to 500 characters.
            b.Property(x => x.Name).IsRequired().HasMaxLength(500)
                .HasColumnName(nameof(WorkItem.Name));
            b.Property(x => x.Description).HasColumnName(nameof(WorkItem.Description));
            b.Property(x => x.ScheduleId).IsRequired().HasColumnName(nameof(WorkItem.ScheduleId));
            // IsCompleted is required, while CompletedTime on the next line is optional; this
            // mapping does not tie the two together.
            b.Property(x => x.IsCompleted).IsRequired().HasColumnName(nameof(WorkItem.IsCompleted));
            b.Property(x => x.CompletedTime).HasColumnName(nameof(WorkItem.CompletedTime));
            b.Property(x => x.UserId).HasColumnName(nameof(WorkItem.UserId));
            b.Property(x => x.CreateTime).IsRequired().HasColumnName(nameof(WorkItem.CreateTime));
            b.Property(x => x.Imei).HasColumnName(nameof(WorkItem.Imei));
        });

        // 配置工作项参与人实体
        builder.Entity<WorkItemParticipant>(b =>
        {
            b.ToTable(options.TablePrefix + "WorkItemParticipants",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(WorkItemParticipant.TenantId));
            // Participants are linked to work items only through this required id column. Unlike
            // schedule participants, no one-to-one rule is declared, so no unique index is added
            // here.
            b.Property(x => x.WorkItemId).IsRequired()
                .HasColumnName(nameof(WorkItemParticipant.WorkItemId));
            b.Property(x => x.UserId).IsRequired()
                .HasColumnName(nameof(WorkItemParticipant.UserId));
        });

        // 配置工作项关联业务实体
        builder.Entity<WorkItemBusiness>(b =>
        {
            b.ToTable(options.TablePrefix + "WorkItemBusinesses",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(WorkItemBusiness.TenantId));
            b.Property(x => x.WorkItemId).IsRequired()
                .HasColumnName(nameof(WorkItemBusiness.WorkItemId));
            // BusinessType is required, while BusinessId and BusinessExecId are left optional.
            b.Property(x => x.BusinessType).IsRequired()
                .HasColumnName(nameof(WorkItemBusiness.BusinessType));
            b.Property(x => x.BusinessId).HasColumnName(nameof(WorkItemBusiness.BusinessId));
            b.Property(x => x.BusinessExecId).HasColumnName(nameof(WorkItemBusiness.BusinessExecId));
        });

        // 配置工作事项标签实体
        builder.Entity<WorkItemLabel>(b =>
        {
            b.ToTable(options.TablePrefix + "WorkItemLabels",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(WorkItemLabel.TenantId));
            b.Property(x => x.WorkItemId).IsRequired()
                .HasColumnName(nameof(WorkItemLabel.WorkItemId));
            // Labels here are capped at 50 characters, matching ScheduleLabels.
            b.Property(x => x.Label).IsRequired().HasMaxLength(50)
                .HasColumnName(nameof(WorkItemLabel.Label));
        });

        // 配置工作事项文件实体
        builder.Entity<WorkItemFile>(b =>
        {
            b.ToTable(options.TablePrefix + "WorkItemFiles",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(WorkItemFile.TenantId));
            b.Property(x => x.WorkItemId).IsRequired()
                .HasColumnName(nameof(WorkItemFile.WorkItemId));
            // FileToken is required but has no length limit, so it maps to the provider's
            // unbounded text type; ScheduleFiles follows the same pattern.
            b.Property(x => x.FileToken).IsRequired()
                .HasColumnName(nameof(WorkItemFile.FileToken));
        });

        // 配置排程文件实体
        builder.Entity<ScheduleFile>(b =>
        {
            b.ToTable(options.TablePrefix + "ScheduleFiles",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleFile.TenantId));
            b.Property(x => x.ScheduleId).IsRequired()
                .HasColumnName(nameof(ScheduleFile.ScheduleId));
            b.Property(x => x.FileToken).IsRequired()
                .HasColumnName(nameof(ScheduleFile.FileToken));
        });

        // 配置用户业务类型实体
        builder.Entity<UserBusinessType>(b =>
        {
            b.ToTable(options.TablePrefix + "UserBusinessTypes",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(UserBusinessType.TenantId));
            // BusinessType, UserId and Frequency are all required, so each row carries a full
            // combination of the three.
            b.Property(x => x.BusinessType).IsRequired()
                .HasColumnName(nameof(UserBusinessType.BusinessType));
            b.Property(x => x.UserId).IsRequired().HasColumnName(nameof(UserBusinessType.UserId));
            b.Property(x => x.Frequency).IsRequired().HasColumnName(nameof(UserBusinessType.Frequency));
        });

        // 配置业务类型实体表
        builder.Entity<BusinessTypeEntity>(b =>
        {
            b.ToTable(options.TablePrefix + "BusinessTypeEntities",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(BusinessTypeEntity.TenantId));
            // Name and Key are required without length limits. Description, FileToken,
            // BusinessLevel, IsLogin and Url take their nullability from their CLR types.
            b.Property(x => x.Name).IsRequired().HasColumnName(nameof(BusinessTypeEntity.Name));
            b.Property(x => x.Key).IsRequired().HasColumnName(nameof(BusinessTypeEntity.Key));
            b.Property(x => x.Description).HasColumnName(nameof(BusinessTypeEntity.Description));
            b.Property(x => x.FileToken).HasColumnName(nameof(BusinessTypeEntity.FileToken));
            b.Property(x => x.BusinessLevel).HasColumnName(nameof(BusinessTypeEntity.BusinessLevel));
            b.Property(x => x.IsLogin).HasColumnName(nameof(BusinessTypeEntity.IsLogin));
            b.Property(x => x.Url).HasColumnName(nameof(BusinessTypeEntity.Url));
        });

        // 配置排程业务实体表
        builder.Entity<ScheduleBusiness>(b =>
        {
            b.ToTable(options.TablePrefix + "ScheduleBusinesses",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleBusiness.TenantId));
            // The shape matches WorkItemBusinesses but is keyed by ScheduleId, and it stores an
            // optional BusinessName in place of BusinessExecId.
            b.Property(x => x.ScheduleId).IsRequired()
                .HasColumnName(nameof(ScheduleBusiness.ScheduleId));
            b.Property(x => x.BusinessType).IsRequired()
                .HasColumnName(nameof(ScheduleBusiness.BusinessType));
            b.Property(x => x.BusinessId).HasColumnName(nameof(ScheduleBusiness.BusinessId));
            b.Property(x => x.BusinessName).HasColumnName(nameof(ScheduleBusiness.BusinessName));
        });

        // 配置排程模板实体表
        builder.Entity<ScheduleTemp>(b =>
        {
            b.ToTable(options.TablePrefix + "ScheduleTemps",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleTemp.TenantId));
            b.Property(x => x.Name).IsRequired().HasColumnName(nameof(ScheduleTemp.Name));
            // Description is required for templates, unlike Schedules and WorkItems, where it is
            // optional.
            b.Property(x => x.Description).IsRequired().HasColumnName(nameof(ScheduleTemp.Description));
            b.Property(x => x.UserId).IsRequired().HasColumnName(nameof(ScheduleTemp.UserId));
            b.Property(x => x.CreateTime).IsRequired().HasColumnName(nameof(ScheduleTemp.CreateTime));
            b.Property(x => x.Url).HasColumnName(nameof(ScheduleTemp.Url));
        });

        // 配置排程模板关联业务实体表
        builder.Entity<ScheduleBusinessTemp>(b =>
        {
            b.ToTable(options.TablePrefix + "ScheduleBusinessTemps",
                options.Schema);
            b.ConfigureByConvention();

            // ScheduleTempId and BusinessType are required, and BusinessId is optional, matching
            // the business link tables for live schedules.
            b.Property(x => x.ScheduleTempId).IsRequired()
                .HasColumnName(nameof(ScheduleBusinessTemp.ScheduleTempId));
            b.Property(x => x.BusinessType).IsRequired()
                .HasColumnName(nameof(ScheduleBusinessTemp.BusinessType));
            b.Property(x => x.BusinessId).HasColumnName(nameof(ScheduleBusinessTemp.BusinessId));
        });

        // 配置工作事项模板实体表
        builder.Entity<WorkItemTemp>(b =>
        {
            b.ToTable(options.TablePrefix + "WorkItemTemps",
                options.Schema);
            b.ConfigureByConvention();

            // Template work items are keyed by ScheduleTempId instead of ScheduleId. Both Name and
            // Description are required, and no length limit is set on either.
            b.Property(x => x.Name).IsRequired().HasColumnName(nameof(WorkItemTemp.Name));
            b.Property(x => x.Description).IsRequired().HasColumnName(nameof(WorkItemTemp.Description));
            b.Property(x => x.ScheduleTempId).IsRequired()
                .HasColumnName(nameof(WorkItemTemp.ScheduleTempId));
            b.Property(x => x.BusinessType).IsRequired()
                .HasColumnName(nameof(WorkItemTemp.BusinessType));
            b.Property(x => x.BusinessId).HasColumnName(nameof(WorkItemTemp.BusinessId));
        });

        // 配置排程模板使用实体表
        builder.Entity<ScheduleTempUse>(b =>
        {
            b.ToTable(options.TablePrefix + "ScheduleTempUses",
                options.Schema);
            b.ConfigureByConvention();

            b.Property(x => x.TenantId).HasColumnName(nameof(ScheduleTempUse.TenantId));
            // Each use row requires the template id, the schedule id and the user id.
            b.Property(x => x.ScheduleTempId).IsRequired()
                .HasColumnName(nameof(ScheduleTempUse.ScheduleTempId));
            b.Property(x => x.ScheduleId).IsRequired().HasColumnName(nameof(ScheduleTempUse.ScheduleId));
            b.Property(x => x.UserId).IsRequired().HasColumnName(nameof(ScheduleTempUse.UserId));
        });
    }
}
