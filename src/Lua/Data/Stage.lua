-- Stages: id, the prop ids a random prop is drawn from, and the lines spawned one per monster round:
-- columns 0 to 5 as pairs of monster id and hp (id 0 leaves the column empty).
return {
    [1] = {
        id = 1,
        random_buff_id = { 3001, 3002 },
        lines = {
            { 101, 20, 0, 0, 101, 20, 0, 0, 101, 20, 0, 0 },
            { 0, 0, 101, 30, 0, 0, 101, 30, 0, 0, 101, 30 },
            { 101, 40, 101, 40, 0, 0, 0, 0, 101, 40, 101, 40 },
            { 0, 0, 0, 0, 101, 50, 101, 50, 0, 0, 0, 0 },
        },
    },
    -- Every monster feature (301-318, the egg 316 from 317), every prop (3001-3019: a hp of 1 makes one
    -- switch among random_buff_id), the three fixed props with line 2 (a negative id switches) and the boss with
    -- line 3. A size 2 elite also takes the cell in front of its right one, left empty on the line before.
    [2] = {
        id = 2,
        random_buff_id = { 3007, 3013, 3017 },
        fixed_props = { [2] = { 3007, 3012, -3019 } },
        boss = { line = 3, id = 202, hp = 40 },
        lines = {
            { 301, 30, 3001, 0, 306, 30, 3008, 0, 308, 30, 312, 30 },
            { 305, 40, 0, 0, 3003, 0, 307, 40, 3010, 0, 309, 30 },
            { 303, 80, 0, 0, 3004, 0, 313, 40, 3009, 0, 310, 30 },
            { 3005, 0, 0, 0, 311, 30, 3007, 0, 314, 30, 3012, 0 },
            { 304, 80, 0, 0, 3013, 0, 315, 40, 3014, 0, 318, 40 },
            { 3015, 0, 302, 40, 3016, 0, 0, 0, 3017, 0, 3006, 0 },
            { 3018, 0, 0, 0, 317, 60, 0, 0, 3019, 0, 3011, 0 },
            { 101, 30, 3002, 0, 101, 30, 3001, 1, 101, 30, 0, 0 },
        },
    },
}
