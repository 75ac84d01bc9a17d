-- Stages: id and the prop ids a random prop is drawn from.
return {
    [1] = { id = 1, random_buff_id = { 3001, 3002 } },
}
