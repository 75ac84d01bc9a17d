-- Language rows: id -> text per language.
return {
    [1001] = { Chinese = '开始游戏', English = 'Start' },
    [1002] = { Chinese = '版本更新', English = 'Update' },
    [1003] = { Chinese = '确定', English = 'OK' },
    [1004] = { Chinese = '取消', English = 'Cancel' },
}
