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
}
