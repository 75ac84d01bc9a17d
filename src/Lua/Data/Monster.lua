-- Monster rows (UnitData): type 0 normal, 1 boss, 2 elite, 3 prop; size in cells.
return {
    [101] = { id = 101, buff_show = 0, type = 0, size = 1, icon = 'Slime', icon2 = 'Slime', skill = 0, type_word = 'normal' },
    [102] = { id = 102, buff_show = 1, type = 2, size = 2, icon = 'Ogre', icon2 = 'Ogre', skill = 2001, type_word = 'elite' },
    [201] = { id = 201, buff_show = 1, type = 1, size = 3, icon = 'Dragon', icon2 = 'Dragon', skill = 0, type_word = 'boss' },
}
