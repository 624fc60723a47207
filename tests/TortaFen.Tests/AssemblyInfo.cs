using Xunit;

// 图形、数据文件与编辑器输入都是进程内的共享状态，测试逐个执行
[assembly: CollectionBehavior(DisableTestParallelization = true)]
