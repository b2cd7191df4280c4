-- AutoMeter 抄表模块数据库结构 (SQL Server)
create table 抄表_计划 (
    id int identity(1,1) primary key,
    计划名称 nvarchar(50) not null,
    方式 nvarchar(10) null,
    次数 int null,
    天 nvarchar(200) null,
    时间 nvarchar(500) null
)
GO
create table 抄表_计划任务电表 (
    计划名称 nvarchar(50) not null,
    电表编号 nvarchar(50) not null
)
GO
create table 抄表_峰平谷时段设置 (
    时间类型 nvarchar(10) null,
    起始时间 nvarchar(5) null,
    结束时间 nvarchar(5) null,
    顺序 int null
)
GO
create table 抄表_数据 (
    计划名称 nvarchar(50) null,
    电表编号 nvarchar(50) null,
    电表度数 float null,
    时间 datetime null,
    抄表时间 nvarchar(16) null
)
GO
create table 抄表_电表编号 (
    电表编号 nvarchar(50) not null primary key,
    电表名称 nvarchar(50) null,
    部门编号 nvarchar(50) null,
    分组ID nvarchar(20) null,
    安装位置 nvarchar(100) null,
    电表型号 nvarchar(50) null,
    通讯地址 nvarchar(50) null,
    采集器编号 nvarchar(50) null,
    互感倍率 float null,
    初始读数 float null,
    当前读数 float null,
    启用日期 datetime null,
    备注 nvarchar(200) null
)
GO
create table 部门 (
    部门编号 nvarchar(50) not null primary key,
    部门名称 nvarchar(50) not null,
    上级编号 nvarchar(50) null
)
GO
create table sb_MeterGroup (
    ID int not null primary key,
    FaID int not null,
    cName nvarchar(50) not null,
    cCode int not null,
    bDel int not null default 0
)
GO
insert into 部门 (部门编号, 部门名称, 上级编号) values ('001', '全厂', '')
GO
create procedure TELLEVAN_sp_GetDeptTree_Ref @p_UserID int, @p_Language nvarchar(20)
as
select 部门编号 as NodeID, 上级编号 as ParentNodeID, 部门名称 as NodeText, 部门编号 as NodeData,
    0 as NodeIndex, '' as NodeMemo, 部门编号 as NodeSerial, 0 as NodeType
from 部门 order by 部门编号
GO
create procedure HD_sp_GetMeterDetails @p_Begin datetime, @p_End datetime, @p_MeterCode nvarchar(50)
as
select d.电表编号, m.电表名称, m.部门编号, d.计划名称, d.电表度数, d.抄表时间, d.时间
from 抄表_数据 d left join 抄表_电表编号 m on m.电表编号 = d.电表编号
where concat(d.抄表时间, ':00') >= @p_Begin and concat(d.抄表时间, ':00') <= @p_End and (@p_MeterCode = '' or d.电表编号 = @p_MeterCode)
order by d.电表编号, d.抄表时间
GO
create procedure HD_sp_GetMeterTotal @p_begintime datetime, @p_endtime datetime
as
select m.部门编号 as 部门, m.电表编号 as 电表,
    coalesce((select max(a.电表度数) from 抄表_数据 a where a.电表编号 = m.电表编号 and a.抄表时间 =
        (select max(z.抄表时间) from 抄表_数据 z where z.电表编号 = m.电表编号 and concat(z.抄表时间, ':00') >= @p_begintime and concat(z.抄表时间, ':00') <= @p_endtime))
    - (select min(a.电表度数) from 抄表_数据 a where a.电表编号 = m.电表编号 and a.抄表时间 =
        (select min(z.抄表时间) from 抄表_数据 z where z.电表编号 = m.电表编号 and concat(z.抄表时间, ':00') >= @p_begintime and concat(z.抄表时间, ':00') <= @p_endtime)), 0) as 总电量,
    coalesce(sum(case when f.类型 = '峰' then f.电量 end), 0) as 峰,
    coalesce(sum(case when f.类型 = '平' then f.电量 end), 0) as 平,
    coalesce(sum(case when f.类型 = '谷' then f.电量 end), 0) as 谷
from 抄表_电表编号 m left join (
    select b.电表编号, coalesce(s.时间类型, '平') as 类型,
        case when e.电表度数 > b.电表度数 then e.电表度数 - b.电表度数 else 0 end as 电量
    from (select y.t as 起, coalesce((select min(x.t) from (select 起始时间 as t from 抄表_峰平谷时段设置
                union select 结束时间 from 抄表_峰平谷时段设置) x where x.t > y.t),
            (select max(结束时间) from 抄表_峰平谷时段设置 where 结束时间 = '00:00')) as 止
          from (select 起始时间 as t from 抄表_峰平谷时段设置
                union select 结束时间 from 抄表_峰平谷时段设置 where 结束时间 <> '00:00') y) p
    left join 抄表_峰平谷时段设置 s on s.起始时间 = p.起 and s.结束时间 = p.止
    join 抄表_数据 b on substring(b.抄表时间, 12, 5) = p.起
    join 抄表_数据 e on e.电表编号 = b.电表编号 and cast(concat(e.抄表时间, ':00') as datetime) = case when p.止 is not null then
        dateadd(day, case when p.止 = '00:00' then 1 else 0 end, cast(concat(left(b.抄表时间, 11), p.止, ':00') as datetime)) end
    where concat(b.抄表时间, ':00') >= @p_begintime and concat(e.抄表时间, ':00') <= @p_endtime) f on f.电表编号 = m.电表编号
group by m.部门编号, m.电表编号
order by m.电表编号
GO
create procedure HD_sp_YongDianTongJi @p_begintime datetime, @p_endtime datetime, @p_type int,
    @p_deptcode nvarchar(50), @p_groupID nvarchar(20)
as
select m.部门编号 as 部门, m.电表编号 as 电表编号, m.电表名称 as 电表名称,
    coalesce((select max(a.电表度数) from 抄表_数据 a where a.电表编号 = m.电表编号 and a.抄表时间 =
        (select max(z.抄表时间) from 抄表_数据 z where z.电表编号 = m.电表编号 and concat(z.抄表时间, ':00') >= @p_begintime and concat(z.抄表时间, ':00') <= @p_endtime))
    - (select min(a.电表度数) from 抄表_数据 a where a.电表编号 = m.电表编号 and a.抄表时间 =
        (select min(z.抄表时间) from 抄表_数据 z where z.电表编号 = m.电表编号 and concat(z.抄表时间, ':00') >= @p_begintime and concat(z.抄表时间, ':00') <= @p_endtime)), 0) as 用电量
from 抄表_电表编号 m
where (@p_type = 0 and m.部门编号 like concat(@p_deptcode, '%'))
    or (@p_type = 1 and (@p_groupID = '0' or m.分组ID = @p_groupID))
order by m.电表编号
GO
